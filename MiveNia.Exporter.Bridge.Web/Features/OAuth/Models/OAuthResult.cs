using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Bridge.Web.Features.OAuth.Models;

/// <summary>
/// The outcome of a Business Central sign-in, posted as JSON from the sign-in tab to the settings
/// tab.
/// </summary>
public class OAuthResult
{
    public bool Succeeded { get; set; }

    public string Message { get; set; }

    /// <summary>
    /// Set only in the tab where the failure happened: an exception does not survive JSON, so it is
    /// not sent and <see cref="Message"/> carries its text.
    /// </summary>
    [JsonIgnore]
    public Exception Ex { get; set; }
}
