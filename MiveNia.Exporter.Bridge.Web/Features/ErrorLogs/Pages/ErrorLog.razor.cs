/*
 * Shows the bridge error log at /bridge/error-log inside BridgeLayout. It renders an ErrorLogGrid
 * scoped to the "bridge" integration, but only once a company has been selected.
 */
namespace MiveNia.Exporter.Bridge.Web.Features.ErrorLogs.Pages
{
	using Fluxor;
	using Fluxor.Blazor.Web.Components;

	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Rendering;

	using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Components;
	using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
	using MiveNia.Exporter.Web.Core.Layouts;
	using MiveNia.Exporter.Bridge.Web.Layouts;

	[Layout(typeof(BridgeLayout))]
	[Route("/bridge/error-log")]
	public class ErrorLog : FluxorComponent
	{
		[Inject]
		private IState<CompanySelectionState> CompanySelectionState { get; set; } = default!;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// A null, empty or whitespace company name renders nothing. FluxorComponent re-renders
			// when the injected state changes, so the grid appears as soon as a company is chosen.
			if (!string.IsNullOrWhiteSpace(CompanySelectionState.Value.SelectedCompanyName))
			{
				builder.OpenComponent<ErrorLogGrid>(0);
				builder.AddAttribute(1, "IntegrationId", "bridge");
				builder.CloseComponent();
			}
		}
	}
}
