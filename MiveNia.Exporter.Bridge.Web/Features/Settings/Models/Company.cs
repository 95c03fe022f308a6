/*
 * Holds a company's id and names; PreferredName returns DisplayName, or Name when DisplayName is
 * null, empty or whitespace.
 */
namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Models;

public class Company
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string DisplayName { get; set; }

    public string PreferredName
    {
        get
        {
            if (string.IsNullOrWhiteSpace(DisplayName))
            {
                return Name;
            }

            return DisplayName;
        }
    }
}
