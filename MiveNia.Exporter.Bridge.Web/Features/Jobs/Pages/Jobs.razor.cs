/*
 * Shows the bridge jobs page at /bridge/jobs inside BridgeLayout. It renders a JobGrid for the
 * "bridge" integration whenever the selected company name is non-blank, and renders an empty page
 * otherwise.
 */
namespace MiveNia.Exporter.Bridge.Web.Features.Jobs.Pages
{
	using Fluxor;
	using Fluxor.Blazor.Web.Components;

	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Rendering;

	using MiveNia.Exporter.Web.Core.Features.Jobs.Components;
	using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
	using MiveNia.Exporter.Web.Core.Layouts;
	using MiveNia.Exporter.Web.Core.Features.Jobs.Store;
	using MiveNia.Exporter.Bridge.Web.Layouts;

	[Layout(typeof(BridgeLayout))]
	[Route("/bridge/jobs")]
	public class Jobs : FluxorComponent
	{
		[Inject]
		private IState<CompanySelectionState> CompanySelectionState { get; set; } = default!;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (!string.IsNullOrWhiteSpace(CompanySelectionState.Value.SelectedCompanyName))
			{
				builder.OpenComponent<JobGrid>(0);
				// The "bridge" string must match the integration id used by BridgeLayout and by
				// the authorization policy registered in AddBridge.
				builder.AddAttribute(1, "IntegrationId", "bridge");
				builder.CloseComponent();
			}
		}
	}
}
