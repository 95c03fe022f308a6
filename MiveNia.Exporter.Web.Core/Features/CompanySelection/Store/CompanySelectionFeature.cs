/*
 * Registers the company selection state with Fluxor under the name CompanySelection, starting
 * uninitialized and not loading, with no companies and an empty selection.
 */
using Fluxor;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

public class CompanySelectionFeature : Feature<CompanySelectionState>
{
    public override string GetName()
    {
        return nameof(CompanySelection);
    }

    protected override CompanySelectionState GetInitialState() => new()
    {
        Initialized = false,
        SelectedCompanyName = string.Empty,
        Items = new(),
        Loading = false,
        Exception = null,
        Message = string.Empty
    };
}
