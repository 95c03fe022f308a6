/*
 * Renders the Analytics Cloud settings page: a loading overlay, a validated form bound directly to
 * the settings object held in Fluxor state, and an event-history export modal. On the first render
 * it dispatches a load if the state is not yet initialized. The effects and reducers then fill the
 * state, and the FluxorComponent base re-renders on each state change. Field edits write straight
 * into the state's settings object, and a valid submit dispatches a save carrying that same
 * object.
 */
using System.Linq.Expressions;
using Fluxor;
using Fluxor.Blazor.Web.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Components;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Store;
using MiveNia.Exporter.AnalyticsCloud.Web.Layouts;
using MiveNia.Exporter.Web.Core.Utilities;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Pages;

/// <summary>
/// Both routes open this page, so the bare path and the settings subpath show the same form.
/// </summary>
[Route("/analytics-cloud/settings")]
[Route("/analytics-cloud")]
[Layout(typeof(AnalyticsCloudLayout))]
public class Settings : FluxorComponent
{
    /// <summary>
    /// Set by the reference capture at the end of BuildRenderTree, so it stays null until the first
    /// render has completed.
    /// </summary>
    private EventHistoryExportModal? _eventHistoryModal;
    
    /// <summary>
    /// The FluxorComponent base subscribes to this injected state and re-renders the page whenever
    /// the reducers replace it.
    /// </summary>
    [Inject]
    private IState<AnalyticsCloudSettingsState> State { get; set; }
    
    [Inject]
    private IDispatcher Dispatcher { get; set; }
    
    /// <summary>
    /// Supplies the adornment icon, the click handler and the input type for the Token field.
    /// </summary>
    [Inject]
    private PasswordVisibility TokenVisibility { get; set; }
    
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        // Loading happens once per page instance, after the first render, and never on later
        // renders.
        if (!firstRender)
        {
            return Task.CompletedTask;
        }

        // An initialized state is reused, so returning to the page keeps the loaded settings and
        // any unsaved edits instead of fetching again.
        if (!State.Value.Initialized)
        {
            Dispatcher.Dispatch(new GetAnalyticsCloudSettingsAction());
        }
        
        return Task.CompletedTask;
    }
    
    private void SaveSettings()
    {
        // Sends the same object the form edits, with no copy made here; the save-success reducer
        // later replaces it with the settings the client returns.
        Dispatcher.Dispatch(new SaveAnalyticsCloudSettingsAction(State.Value.AnalyticsCloudSettings));
    }
    
    private void OnExportEventHistoryClicked()
    {
        // The null check covers a click that arrives before the modal reference has been captured.
        _eventHistoryModal?.Show();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Covers the page while a load or a save has Loading set, which blocks input until a
        // success or failure reducer clears it.
        builder.OpenComponent<MudOverlay>(0);
        builder.AddAttribute(1, "Visible", State.Value.Loading);
        builder.AddAttribute(2, "DarkBackground", true);
        builder.AddAttribute(3, "ZIndex", 100000);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(overlay =>
        {
            overlay.OpenComponent<MudProgressCircular>(5);
            overlay.AddAttribute(6, "Color", Color.Primary);
            overlay.AddAttribute(7, "Indeterminate", true);
            overlay.CloseComponent();
        }));
        builder.CloseComponent();

        // The model is the state's current settings object, so when a reducer swaps in a new one
        // the form binds to it on the next render.
        builder.OpenComponent<EditForm>(9);
        builder.AddAttribute(10, "Model", State.Value.AnalyticsCloudSettings);
        // OnValidSubmit fires only after validation passes, so a missing ApiUrl stops the save
        // before any action is dispatched.
        builder.AddAttribute(11, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveSettings));
        builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            // Enforces the Required attributes on the model and shows their messages next to the
            // fields linked through For.
            form.OpenComponent<DataAnnotationsValidator>(13);
            form.CloseComponent();

            form.OpenComponent<MudCard>(15);
            form.AddAttribute(16, "Elevation", 0);
            form.AddAttribute(17, "Class", "config-card");
            form.AddAttribute(18, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(19);
                card.AddAttribute(20, "ChildContent", (RenderFragment)BuildSettingsFields);
                card.CloseComponent();

                card.OpenComponent<MudCardActions>(56);
                card.AddAttribute(57, "ChildContent", (RenderFragment)(actions =>
                {
                    // Opens the event-history export modal rendered below the form.
                    actions.OpenComponent<MudButton>(67);
                    actions.AddAttribute(68, "Variant", Variant.Outlined);
                    actions.AddAttribute(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnExportEventHistoryClicked));
                    actions.AddAttribute(70, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddMarkupContent(71, "Export Event History");
                    }));
                    actions.CloseComponent();

                    actions.OpenComponent<MudButton>(58);
                    // Submitting runs the form's validation first and only then calls
                    // SaveSettings.
                    actions.AddAttribute(59, "ButtonType", ButtonType.Submit);
                    actions.AddAttribute(60, "Variant", Variant.Filled);
                    actions.AddAttribute(61, "Class", "ml-auto primary-button");
                    actions.AddAttribute(62, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddMarkupContent(63, "Save");
                    }));
                    actions.CloseComponent();
                }));
                card.CloseComponent();
            }));
            form.CloseComponent();
        }));
        builder.CloseComponent();

        // Rendered outside the EditForm so the modal is not part of the settings form.
        builder.OpenComponent<EventHistoryExportModal>(65);
        builder.AddComponentReferenceCapture(66, value => _eventHistoryModal = (EventHistoryExportModal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each field reads its Value from the state and writes edits back through ValueChanged
    /// straight onto the state's settings object, without dispatching an action; For links each
    /// field to its validation messages.
    /// </summary>
    private void BuildSettingsFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(21);
        builder.AddAttribute(22, "Label", "Company ID");
        builder.AddAttribute(23, "For", (Expression<Func<string?>>)(() => State.Value.AnalyticsCloudSettings.CompanyId));
        builder.AddAttribute(24, "Variant", Variant.Outlined);
        builder.AddAttribute(25, "Value", State.Value.AnalyticsCloudSettings.CompanyId);
        builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => State.Value.AnalyticsCloudSettings.CompanyId = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(28);
        builder.AddAttribute(29, "Label", "Token");
        builder.AddAttribute(30, "For", (Expression<Func<string?>>)(() => State.Value.AnalyticsCloudSettings.Token));
        builder.AddAttribute(31, "Variant", Variant.Outlined);
        builder.AddAttribute(32, "Adornment", Adornment.End);
        builder.AddAttribute(33, "AdornmentIcon", TokenVisibility.AdornmentIcon);
        builder.AddAttribute(34, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, TokenVisibility.OnAdornmentClick));
        builder.AddAttribute(35, "InputType", TokenVisibility.InputType);
        builder.AddAttribute(36, "Class", "mt-3");
        builder.AddAttribute(37, "Value", State.Value.AnalyticsCloudSettings.Token);
        builder.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => State.Value.AnalyticsCloudSettings.Token = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(40);
        builder.AddAttribute(41, "Label", "Api Url");
        builder.AddAttribute(42, "For", (Expression<Func<string?>>)(() => State.Value.AnalyticsCloudSettings.ApiUrl));
        builder.AddAttribute(43, "Variant", Variant.Outlined);
        builder.AddAttribute(44, "Class", "mt-3");
        builder.AddAttribute(45, "Value", State.Value.AnalyticsCloudSettings.ApiUrl);
        builder.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => State.Value.AnalyticsCloudSettings.ApiUrl = value));
        builder.CloseComponent();

        // The int type parameter makes the field convert its text and write a number into
        // ApiBatchSize.
        builder.OpenComponent<MudTextField<int>>(48);
        builder.AddAttribute(49, "Label", "Api Batch Size");
        builder.AddAttribute(50, "For", (Expression<Func<int>>)(() => State.Value.AnalyticsCloudSettings.ApiBatchSize));
        builder.AddAttribute(51, "Variant", Variant.Outlined);
        builder.AddAttribute(52, "Class", "mt-3");
        builder.AddAttribute(53, "Value", State.Value.AnalyticsCloudSettings.ApiBatchSize);
        builder.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<int>(this, value => State.Value.AnalyticsCloudSettings.ApiBatchSize = value));
        builder.CloseComponent();
    }
}
