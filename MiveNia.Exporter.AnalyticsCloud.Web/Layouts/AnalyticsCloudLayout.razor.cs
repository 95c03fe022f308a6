/*
 * Builds the Analytics Cloud layout as a hand-written render tree. An AuthorizeIntegrationView
 * gets the sub-navigation bar and then the routed page, both inside one Body fragment.
 */
using Fluxor.Blazor.Web.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using MiveNia.Exporter.Web.Core.Auth.Components;
using MiveNia.Exporter.Web.Core.Layouts;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Layouts;

/// <summary>
/// The Analytics Cloud pages' layout: its sub-navigation and the page, both shown only when the
/// "analytics-cloud" policy passes.
/// </summary>
[Layout(typeof(MainLayout))]
public class AnalyticsCloudLayout : FluxorLayout
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the renderer can match frames between renders.
        // Keep them unique and rising when frames are added.
        builder.OpenComponent<AuthorizeIntegrationView>(0);
        builder.AddAttribute(1, "Policy", Integration.Id);
        builder.AddAttribute(2, "Body", (RenderFragment)(content =>
        {
            content.OpenElement(3, "div");
            content.AddAttribute(4, "class", "sub-nav-bar");

            content.OpenComponent<NavLink>(5);
            content.AddAttribute(6, "class", "sub-nav-item");
            content.AddAttribute(7, "href", "analytics-cloud");
            // All makes the link active only on the exact analytics-cloud URL, not on pages below
            // it.
            content.AddAttribute(8, "Match", NavLinkMatch.All);
            content.AddAttribute(9, "ChildContent", (RenderFragment)(link => link.AddContent(10, "Settings")));
            content.CloseComponent();

            content.CloseElement();
            // The routed page follows the bar inside the same fragment.
            content.AddContent(11, Body);
        }));
        builder.CloseComponent();
    }
}
