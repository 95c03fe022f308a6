/*
 * Adds a selected company name to the company collection state and looks the selected company up
 * from it on each read.
 */
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

public record CompanySelectionState : CollectionState<Company> {
    public string SelectedCompanyName { get; init; } = null!;

    /// <summary>
    /// Matched by name only, not by identity.
    /// </summary>
    public Company? SelectedCompany => Items.Find(z => z.Name == SelectedCompanyName);
}
