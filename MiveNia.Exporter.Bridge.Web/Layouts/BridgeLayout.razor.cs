/*
 * Wraps every bridge page inside MainLayout. It reads the selected company's "bridge" integration
 * status from Fluxor state. On a migration error it shows the error and a retry button that
 * dispatches a reinitialize action. Otherwise it renders the Settings, Error Log and Jobs
 * sub-navigation followed by the page Body, all inside an AuthorizeIntegrationView given the
 * "bridge" policy.
 */
namespace MiveNia.Exporter.Bridge.Web.Layouts
{
	using Fluxor;
	using Fluxor.Blazor.Web.Components;

	using MiveNia.Exporter.Web.Core.Auth.Components;
	using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
	using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;
	using MiveNia.Exporter.Web.Core.Layouts;

	using MudBlazor;
	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Rendering;
	using Microsoft.AspNetCore.Components.Routing;
	using Microsoft.AspNetCore.Components.Web;

	[Layout(typeof(MainLayout))]
	public class BridgeLayout : FluxorLayout
	{
		[Inject]
		public IDispatcher Dispatcher { get; set; } = default!;

		[Inject]
		public IState<CompanySelectionState> CompanySelectionState { get; set; } = default!;

		/// <summary>
		/// This is null when no company is selected, when the company has no integration with id
		/// "bridge", or when that integration has no status; any null falls through to the normal
		/// view.
		/// </summary>
		InitializationStatus InitStatus => CompanySelectionState.Value.SelectedCompany?.Integrations.Find(z => z.Id == "bridge")?.InitializationStatus;

		private void Reinit()
		{
			// The null-forgiving operator relies on this being reachable only from the retry
			// button. That button renders only while a selected company reports MigrationError.
			Dispatcher.Dispatch(
				new ReinitializeCompanyAction(CompanySelectionState.Value.SelectedCompany!.Name));
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (InitStatus?.StatusCode == StatusCode.MigrationError)
			{
				builder.OpenElement(0, "span");
				builder.AddContent(1, "Database update failed: " + InitStatus?.ErrorMessage);
				builder.CloseElement();
				builder.AddMarkupContent(2, "\n    ");
				builder.OpenComponent<MudButton>(3);
				builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Reinit));
				builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
				{
					content.AddMarkupContent(6, "\n        Try Again\n    ");
				}));
				builder.CloseComponent();
				// Returning here skips the authorization wrapper and Body, so the page content
				// stays hidden until the migration succeeds.
				return;
			}

			builder.OpenComponent<AuthorizeIntegrationView>(7);
			builder.AddAttribute(8, "Policy", "bridge");
			builder.AddAttribute(9, "Body", (RenderFragment)(content =>
			{
				content.OpenElement(10, "div");
				content.AddAttribute(11, "class", "sub-nav-bar");

				content.OpenComponent<NavLink>(12);
				content.AddAttribute(13, "class", "sub-nav-item");
				content.AddAttribute(14, "href", "bridge");
				// NavLinkMatch.All highlights Settings only on the exact "bridge" path, not on
				// bridge/error-log or bridge/jobs.
				content.AddAttribute(15, "Match", NavLinkMatch.All);
				content.AddAttribute(16, "ChildContent", (RenderFragment)(link =>
				{
					link.AddMarkupContent(17, "\n                    Settings\n                ");
				}));
				content.CloseComponent();
				content.AddMarkupContent(18, "\n                ");

				content.OpenComponent<NavLink>(19);
				content.AddAttribute(20, "class", "sub-nav-item");
				content.AddAttribute(21, "href", "bridge/error-log");
				content.AddAttribute(22, "ChildContent", (RenderFragment)(link =>
				{
					link.AddMarkupContent(23, "\n                    Error Log\n                ");
				}));
				content.CloseComponent();
				content.AddMarkupContent(24, "\n                ");

				content.OpenComponent<NavLink>(25);
				content.AddAttribute(26, "class", "sub-nav-item");
				content.AddAttribute(27, "href", "bridge/jobs");
				content.AddAttribute(28, "ChildContent", (RenderFragment)(link =>
				{
					link.AddMarkupContent(29, "\n                    Jobs\n                ");
				}));
				content.CloseComponent();

				content.CloseElement();
				content.AddMarkupContent(30, "\n            ");
				// The routed page's content renders below the sub-navigation bar, inside the
				// fragment handed to AuthorizeIntegrationView.
				content.AddContent(31, Body);
			}));
			builder.CloseComponent();
		}
	}
}
