/*
 * Models for a company on the selection screen: its name, its initialization status and its
 * integrations, each integration having its own status.
 */
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;

public class Company
{
    public string Name { get; set; }

    public InitializationStatus InitializationStatus { get; set; }

    public List<Integration> Integrations { get; set; } = new();
}

public class InitializationStatus
{
    public string ErrorMessage { get; set; }

    /// <summary>
    /// The status is read and written as the enum member's name, not its number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public StatusCode StatusCode { get; set; }
}

public class Integration
{
    public string Id { get; set; }

    public string DisplayName { get; set; }

    public InitializationStatus InitializationStatus { get; set; }
}
