/*
 * Renders the bridge settings page as a form bound directly to the settings object held in the
 * Fluxor state, so every field edit writes into that object and the same object is dispatched when
 * saving. On the first render it requests the settings unless the state is already initialized. It
 * also watches for the companies-loaded action to decide whether to open a company picker. While
 * the state reports loading, an overlay with a spinner covers the form. The picker is a second
 * form over the same object, and saving there closes it and then dispatches the same save action
 * as the main form.
 */
using System.Linq.Expressions;
using Fluxor;
using Fluxor.Blazor.Web.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Models;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Store;
using MiveNia.Exporter.Bridge.Web.Layouts;
using MiveNia.Exporter.Web.Core.Utilities;

namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Pages;

/// <summary>
/// Both routes open this page, so /bridge lands on the settings form.
/// </summary>
[Route("/bridge/settings")]
[Route("/bridge")]
[Layout(typeof(BridgeLayout))]
public class Settings : FluxorComponent
{
    /// <summary>
    /// Supplies the settings, the company list and the Loading and Initialized flags that rendering
    /// reads throughout.
    /// </summary>
    [Inject] IState<BridgeSettingsState> State { get; set; }
    [Inject] IDispatcher Dispatcher { get; set; }
    /// <summary>
    /// Its InputType and AdornmentIcon are read on every render of the fields, and its
    /// OnAdornmentClick handles the icon click on the secret field.
    /// </summary>
    [Inject] PasswordVisibility ClientSecretVisibility { get; set; }
    [Inject] IActionSubscriber ActionSubscriber { get; set; }

    /// <summary>
    /// Set by the companies-loaded subscription and cleared by closing or saving in the picker; it
    /// drives the picker overlay's visibility.
    /// </summary>
    bool _showCompanySelectionModal = false;

    /// <summary>
    /// Null-safe count: a null list and an empty list both give false, and a list of two gives
    /// true.
    /// </summary>
    bool HasCompanies => State.Value.Companies?.Count > 0;
    bool HasNoCompanies => !HasCompanies;

    /// <summary>
    /// Shows the company select when a list is available or an id is already saved, so a stored
    /// choice keeps its field even before companies load.
    /// </summary>
    bool ShowCompanyField => HasCompanies || !string.IsNullOrWhiteSpace(State.Value.BridgeSettings.CompanyId);

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        // Work is limited to the first render, so the settings are requested and the action
        // subscription is registered once per component instance.
        if (!firstRender) return Task.CompletedTask;

        // Settings already in the state, for example after navigating away and back, are not
        // fetched again.
        if (!State.Value.Initialized)
        {
            Dispatcher.Dispatch(new GetBridgeSettingsAction());
        }

        // Receives each companies-loaded action dispatched while the page is alive.
        ActionSubscriber.SubscribeToAction<GetCompaniesSuccessAction>(this, action =>
        {
            // The picker opens only when no company is chosen yet and at least one company came
            // back; a saved CompanyId or an empty list leaves it closed. The flag is picked up on
            // the next render.
            if (string.IsNullOrWhiteSpace(State.Value.BridgeSettings.CompanyId) && action.Companies.Count > 0)
                _showCompanySelectionModal = true;
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Dispatches the state's own settings object, which already holds every edit because the
    /// fields write into it directly.
    /// </summary>
    void SaveSettings()
    {
        Dispatcher.Dispatch(new SaveBridgeSettingsAction(State.Value.BridgeSettings));
    }

    /// <summary>
    /// Closes the picker before dispatching. The save sends the full settings, including the chosen
    /// CompanyId.
    /// </summary>
    void SaveCompany()
    {
        CloseCompanySelectionModal();
        SaveSettings();
    }

    void CloseCompanySelectionModal()
    {
        _showCompanySelectionModal = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so Blazor's diff can match frames between renders;
        // changing them or reusing one within the same builder breaks that matching.
        builder.OpenComponent<MudOverlay>(0);
        // Covers the form with a spinner while the state reports loading.
        builder.AddAttribute(1, "Visible", State.Value.Loading);
        builder.AddAttribute(2, "DarkBackground", true);
        builder.AddAttribute(3, "Absolute", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(overlay =>
        {
            overlay.OpenComponent<MudProgressCircular>(5);
            overlay.AddAttribute(6, "Color", Color.Primary);
            overlay.AddAttribute(7, "Indeterminate", true);
            overlay.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<EditForm>(8);
        builder.AddAttribute(9, "Model", State.Value.BridgeSettings);
        // Fires only when the DataAnnotations validator passes, so TenantId, Environment,
        // ClientId, ClientSecret and StartDate must be filled before the save is dispatched.
        builder.AddAttribute(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveSettings));
        builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            form.OpenComponent<DataAnnotationsValidator>(12);
            form.CloseComponent();

            form.OpenComponent<MudCard>(13);
            form.AddAttribute(14, "Elevation", 0);
            form.AddAttribute(15, "Class", "config-card");
            form.AddAttribute(16, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(17);
                card.AddAttribute(18, "ChildContent", (RenderFragment)RenderSettingsFields);
                card.CloseComponent();

                card.OpenComponent<MudCardActions>(19);
                card.AddAttribute(20, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<MudButton>(21);
                    actions.AddAttribute(22, "ButtonType", ButtonType.Submit);
                    actions.AddAttribute(23, "Variant", Variant.Filled);
                    actions.AddAttribute(24, "Class", "ml-auto primary-button");
                    actions.AddAttribute(25, "ChildContent", (RenderFragment)(button => button.AddContent(26, "Save and Login")));
                    actions.CloseComponent();
                }));
                card.CloseComponent();
            }));
            form.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudOverlay>(27);
        builder.AddAttribute(28, "DarkBackground", true);
        // Visible follows the flag, and VisibleChanged writes back any change the overlay makes
        // itself, keeping the flag and the overlay in step.
        builder.AddAttribute(29, "Visible", _showCompanySelectionModal);
        builder.AddAttribute(30, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _showCompanySelectionModal = value));
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(modal =>
        {
            modal.OpenElement(32, "div");
            modal.AddAttribute(33, "class", "create-company");

            modal.OpenComponent<MudIconButton>(34);
            modal.AddAttribute(35, "Icon", Icons.Material.Filled.Close);
            // Closing only hides the picker and saves nothing. A company picked before closing is
            // already in the settings object and goes out with the next save.
            modal.AddAttribute(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseCompanySelectionModal));
            modal.AddAttribute(37, "Class", "ma-0 pa-0");
            modal.CloseComponent();

            modal.OpenComponent<EditForm>(38);
            // This is the same model instance as the main form, so the validator here checks every
            // required field too; if any is empty, Save in the picker does not dispatch.
            modal.AddAttribute(39, "Model", State.Value.BridgeSettings);
            modal.AddAttribute(40, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveCompany));
            modal.AddAttribute(41, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(42);
                form.CloseComponent();

                form.OpenComponent<MudCard>(43);
                form.AddAttribute(44, "Elevation", 0);
                form.AddAttribute(45, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardHeader>(46);
                    card.AddAttribute(47, "CardHeaderContent", (RenderFragment)(header =>
                    {
                        header.OpenComponent<MudText>(48);
                        header.AddAttribute(49, "ChildContent", (RenderFragment)(text => text.AddContent(50, "Please select a Business Central company to integrate with.")));
                        header.CloseComponent();
                    }));
                    card.CloseComponent();

                    card.OpenComponent<MudCardContent>(51);
                    card.AddAttribute(52, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<MudSelect<string>>(53);
                        content.AddAttribute(54, "Label", "Company");
                        content.AddAttribute(55, "For", (Expression<Func<string>>)(() => State.Value.BridgeSettings.CompanyId));
                        content.AddAttribute(56, "Variant", Variant.Outlined);
                        content.AddAttribute(57, "Class", "mt-3");
                        content.AddAttribute(58, "Value", State.Value.BridgeSettings.CompanyId);
                        // Writes the pick straight into the state's settings, which the main
                        // form's company select also reads.
                        content.AddAttribute(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => State.Value.BridgeSettings.CompanyId = value));
                        content.AddAttribute(60, "ChildContent", (RenderFragment)RenderCompanyItems);
                        content.CloseComponent();
                    }));
                    card.CloseComponent();

                    card.OpenComponent<MudCardActions>(61);
                    card.AddAttribute(62, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudButton>(63);
                        actions.AddAttribute(64, "ButtonType", ButtonType.Submit);
                        actions.AddAttribute(65, "Variant", Variant.Filled);
                        actions.AddAttribute(66, "Class", "ml-auto primary-button");
                        actions.AddAttribute(67, "ChildContent", (RenderFragment)(button => button.AddContent(68, "Save")));
                        actions.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                form.CloseComponent();
            }));
            modal.CloseComponent();

            modal.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the main form's fields. Each field pairs Value with a ValueChanged that writes into
    /// the state's settings, and For names the property so validation messages attach to it.
    /// </summary>
    void RenderSettingsFields(RenderTreeBuilder fields)
    {
        fields.OpenComponent<MudTextField<string>>(0);
        fields.AddAttribute(1, "Label", "Tenant ID");
        fields.AddAttribute(2, "For", (Expression<Func<string>>)(() => State.Value.BridgeSettings.TenantId));
        fields.AddAttribute(3, "Variant", Variant.Outlined);
        fields.AddAttribute(4, "Class", "mt-3");
        fields.AddAttribute(5, "Value", State.Value.BridgeSettings.TenantId);
        fields.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => State.Value.BridgeSettings.TenantId = value));
        fields.CloseComponent();

        fields.OpenComponent<MudTextField<string>>(7);
        fields.AddAttribute(8, "Label", "Environment");
        fields.AddAttribute(9, "For", (Expression<Func<string>>)(() => State.Value.BridgeSettings.Environment));
        fields.AddAttribute(10, "Variant", Variant.Outlined);
        fields.AddAttribute(11, "Value", State.Value.BridgeSettings.Environment);
        fields.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => State.Value.BridgeSettings.Environment = value));
        fields.CloseComponent();

        // When the select is skipped, its sequence numbers 13 to 21 stay reserved, so the fields
        // after it keep the same numbers whether it renders or not.
        if (ShowCompanyField)
        {
            fields.OpenComponent<MudSelect<string>>(13);
            fields.AddAttribute(14, "Label", "Company");
            fields.AddAttribute(15, "For", (Expression<Func<string>>)(() => State.Value.BridgeSettings.CompanyId));
            fields.AddAttribute(16, "Variant", Variant.Outlined);
            fields.AddAttribute(17, "Class", "mt-3");
            // Disabled when there is no company list, so with only a saved id the field is present
            // but locked until companies arrive.
            fields.AddAttribute(18, "Disabled", HasNoCompanies);
            fields.AddAttribute(19, "Value", State.Value.BridgeSettings.CompanyId);
            fields.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => State.Value.BridgeSettings.CompanyId = value));
            fields.AddAttribute(21, "ChildContent", (RenderFragment)RenderCompanyItems);
            fields.CloseComponent();
        }

        fields.OpenComponent<MudTextField<string>>(22);
        fields.AddAttribute(23, "Label", "Client ID");
        fields.AddAttribute(24, "For", (Expression<Func<string>>)(() => State.Value.BridgeSettings.ClientId));
        fields.AddAttribute(25, "Variant", Variant.Outlined);
        fields.AddAttribute(26, "Class", "mt-3");
        fields.AddAttribute(27, "Value", State.Value.BridgeSettings.ClientId);
        fields.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => State.Value.BridgeSettings.ClientId = value));
        fields.CloseComponent();

        fields.OpenComponent<MudTextField<string>>(29);
        fields.AddAttribute(30, "Label", "Client Secret");
        fields.AddAttribute(31, "For", (Expression<Func<string>>)(() => State.Value.BridgeSettings.ClientSecret));
        // The input type and icon come from the injected visibility helper on each render, and the
        // adornment click is routed to its OnAdornmentClick.
        fields.AddAttribute(32, "InputType", ClientSecretVisibility.InputType);
        fields.AddAttribute(33, "Class", "mt-3");
        fields.AddAttribute(34, "Variant", Variant.Outlined);
        fields.AddAttribute(35, "Adornment", Adornment.End);
        fields.AddAttribute(36, "AdornmentIcon", ClientSecretVisibility.AdornmentIcon);
        fields.AddAttribute(37, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClientSecretVisibility.OnAdornmentClick));
        fields.AddAttribute(38, "Value", State.Value.BridgeSettings.ClientSecret);
        fields.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => State.Value.BridgeSettings.ClientSecret = value));
        fields.CloseComponent();

        fields.OpenComponent<MudDatePicker>(40);
        fields.AddAttribute(41, "Label", "Start Date");
        fields.AddAttribute(42, "Variant", Variant.Outlined);
        fields.AddAttribute(43, "For", (Expression<Func<DateTime?>>)(() => State.Value.BridgeSettings.StartDate));
        fields.AddAttribute(44, "Class", "mt-3");
        // Editable lets the date be typed as well as picked; a null date fails the Required rule
        // on StartDate.
        fields.AddAttribute(45, "Editable", true);
        fields.AddAttribute(46, "ShowToolbar", false);
        fields.AddAttribute(47, "Date", State.Value.BridgeSettings.StartDate);
        fields.AddAttribute(48, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => State.Value.BridgeSettings.StartDate = value));
        fields.CloseComponent();

        // Bound as short, so only whole numbers from -32768 to 32767 can reach PageSize; nothing
        // here limits the range further.
        fields.OpenComponent<MudTextField<short>>(49);
        fields.AddAttribute(50, "Label", "Page Size");
        fields.AddAttribute(51, "Variant", Variant.Outlined);
        fields.AddAttribute(52, "For", (Expression<Func<short>>)(() => State.Value.BridgeSettings.PageSize));
        fields.AddAttribute(53, "Class", "mt-3");
        fields.AddAttribute(54, "Value", State.Value.BridgeSettings.PageSize);
        fields.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<short>(this, value => State.Value.BridgeSettings.PageSize = value));
        fields.CloseComponent();

        fields.OpenComponent<MudTextField<short>>(56);
        fields.AddAttribute(57, "Label", "Batch Size");
        fields.AddAttribute(58, "Variant", Variant.Outlined);
        fields.AddAttribute(59, "For", (Expression<Func<short>>)(() => State.Value.BridgeSettings.BatchSize));
        fields.AddAttribute(60, "Class", "mt-3");
        fields.AddAttribute(61, "Value", State.Value.BridgeSettings.BatchSize);
        fields.AddAttribute(62, "ValueChanged", EventCallback.Factory.Create<short>(this, value => State.Value.BridgeSettings.BatchSize = value));
        fields.CloseComponent();
    }

    /// <summary>
    /// Lists companies as select items valued by Id and labelled by PreferredName; a null list
    /// renders no items. For example, a company with Name "Main" and a blank DisplayName is shown
    /// as "Main".
    /// </summary>
    void RenderCompanyItems(RenderTreeBuilder items)
    {
        foreach (var company in State.Value.Companies ?? new List<Company>())
        {
            items.OpenComponent<MudSelectItem<string>>(0);
            items.AddAttribute(1, "Value", company.Id);
            items.AddAttribute(2, "ChildContent", (RenderFragment)(item => item.AddContent(3, company.PreferredName)));
            items.CloseComponent();
        }
    }
}
