/*
 * Code-behind for the index page, which is rendered inside MainLayout; as a FluxorComponent it
 * re-renders when injected state, here the company selection, changes.
 */
using Fluxor.Blazor.Web.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MiveNia.Exporter.Web.Core.Auth.Components;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MiveNia.Exporter.Web.Core.Layouts;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Web.Pages;

[Layout(typeof(MainLayout))]
public partial class Index : FluxorComponent
{
    /// <summary>
    /// Set by dependency injection; the null-forgiving default only quiets the nullable warning.
    /// </summary>
    [Inject]
    private IState<CompanySelectionState> CompanySelectionState { get; set; } = null!;

}
