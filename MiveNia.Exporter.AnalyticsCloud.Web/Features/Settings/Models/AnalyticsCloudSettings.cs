/*
 * Holds the Analytics Cloud connection settings that the settings page edits and the store loads
 * and saves.
 */
using System.ComponentModel.DataAnnotations;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Models;

public class AnalyticsCloudSettings
{
    public string? Id { get; set; }
    public string? CompanyId { get; set; }
    public string? Token { get; set; }
    [Required]
    public string? ApiUrl { get; set; }
    [Required]
    public int ApiBatchSize { get; set; }
}
