/*
 * Request model for removing a company, optionally deleting its exporter data too.
 */
using System.ComponentModel.DataAnnotations;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;

public class RemoveCompany
{
    [Required]
    public string CompanyName { get; set; }

    public bool DeleteExporterData { get; set; }
}
