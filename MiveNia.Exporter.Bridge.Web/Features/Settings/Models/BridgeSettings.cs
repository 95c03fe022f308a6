/*
 * Holds the bridge's connection and export settings that the settings form edits. The form's
 * DataAnnotations validator checks the [Required] attributes, and StartDate is nullable so it
 * fails that check when no date is set.
 */
using System.ComponentModel.DataAnnotations;

namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Models;

public class BridgeSettings
{
    public string Id { get; set; }

    [Required]
    public string TenantId { get; set; }

    [Required]
    public string Environment { get; set; }

    public string CompanyId { get; set; }

    [Required]
    public string ClientId { get; set; }

    [Required]
    public string ClientSecret { get; set; }

    [Required]
    public DateTime? StartDate { get; set; }

    public string OAuthScheme { get; set; }

    public string OAuthHostName { get; set; }

    public string OAuthPath { get; set; }

    public short PageSize { get; set; }

    public short BatchSize { get; set; }
}
