/*
 * Renders a company picker: a round button holding the selected company's first letter, a
 * drop-down menu, and four overlay modals for switching, adding, removing and deleting a company.
 * Company data is read from the injected Fluxor state, and every change is sent out as a
 * dispatched action. UI state lives in private show flags and two form models. Event handlers set
 * or clear those flags and dispatch actions, and BuildRenderTree reads the flags on each render to
 * decide what appears. Removal can take two steps, both sharing one RemoveCompany model: the
 * remove form, then a delete confirmation when the user asks for data deletion.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Fluxor;
using Fluxor.Blazor.Web.Components;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Components;

/// <summary>
/// Derives from FluxorComponent, which subscribes to injected IState properties and re-renders the
/// component when that state changes, so store updates appear without manual StateHasChanged calls.
/// </summary>
public class CompanySelector : FluxorComponent
{
    /// <summary>
    /// Added with AddMarkupContent, so it is emitted as raw HTML without escaping; it is the arrow
    /// shown beside the "Switch company" entry in the menu.
    /// </summary>
    private const string SwitchCompanyArrowMarkup =
        "<div class=\"right-icon\"><svg width=\"12\" height=\"12\" viewBox=\"0 0 12 12\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\"><path fill-rule=\"evenodd\" clip-rule=\"evenodd\" d=\"M5.89416 2.57019C6.09386 2.37049 6.41764 2.37049 6.61734 2.57019L9.68552 5.63837C9.88522 5.83807 9.88522 6.16184 9.68552 6.36154L6.61734 9.42973C6.41764 9.62943 6.09386 9.62943 5.89416 9.42973C5.69446 9.23003 5.69446 8.90625 5.89416 8.70655L8.60075 5.99996L5.89416 3.29336C5.69446 3.09366 5.69446 2.76989 5.89416 2.57019Z\" fill=\"#0439C0\"></path>\n                        <path fill-rule=\"evenodd\" clip-rule=\"evenodd\" d=\"M2.16479 6.00001C2.16479 5.71759 2.39374 5.48865 2.67616 5.48865H8.89775C9.18017 5.48865 9.40911 5.71759 9.40911 6.00001C9.40911 6.28243 9.18017 6.51137 8.89775 6.51137H2.67616C2.39374 6.51137 2.16479 6.28243 2.16479 6.00001Z\" fill=\"#0439C0\"></path></svg></div>";

    /// <summary>
    /// Holds only the inner path: the enclosing svg element, with its size, viewBox and close click
    /// handler, is built in RenderSwitchCompanyModal, so this string must stay free of an svg
    /// wrapper.
    /// </summary>
    private const string CloseIconPathMarkup =
        "<path d=\"M9.06095 7.99984L12.0297 5.03109C12.1706 4.89044 12.2498 4.69958 12.25 4.5005C12.2502 4.30142 12.1713 4.11042 12.0306 3.96952C11.89 3.82863 11.6991 3.74937 11.5 3.7492C11.301 3.74902 11.11 3.82794 10.9691 3.96859L8.00032 6.93734L5.03157 3.96859C4.89068 3.82769 4.69958 3.74854 4.50032 3.74854C4.30107 3.74854 4.10997 3.82769 3.96907 3.96859C3.82818 4.10948 3.74902 4.30058 3.74902 4.49984C3.74902 4.69909 3.82818 4.89019 3.96907 5.03109L6.93782 7.99984L3.96907 10.9686C3.82818 11.1095 3.74902 11.3006 3.74902 11.4998C3.74902 11.6991 3.82818 11.8902 3.96907 12.0311C4.10997 12.172 4.30107 12.2511 4.50032 12.2511C4.69958 12.2511 4.89068 12.172 5.03157 12.0311L8.00032 9.06234L10.9691 12.0311C11.11 12.172 11.3011 12.2511 11.5003 12.2511C11.6996 12.2511 11.8907 12.172 12.0316 12.0311C12.1725 11.8902 12.2516 11.6991 12.2516 11.4998C12.2516 11.3006 12.1725 11.1095 12.0316 10.9686L9.06095 7.99984Z\"></path>";

    /// <summary>
    /// Appended after the company name in every card of the switch-company modal.
    /// </summary>
    private const string CompanyCardArrowMarkup =
        "<div class=\"switch-company-card-arrow-container\"><svg viewBox=\"0 0 15 16\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\"><path fill-rule=\"evenodd\" clip-rule=\"evenodd\" d=\"M5.29354 12.5502C5.11049 12.3671 5.11049 12.0704 5.29354 11.8873L9.18084 8L5.29354 4.11271C5.11049 3.92965 5.11049 3.63285 5.29354 3.44979C5.4766 3.26674 5.7734 3.26674 5.95646 3.44979L10.1752 7.66854C10.3583 7.8516 10.3583 8.1484 10.1752 8.33146L5.95646 12.5502C5.7734 12.7333 5.4766 12.7333 5.29354 12.5502Z\" stroke-width=\"0.35\" stroke-linecap=\"round\" stroke-linejoin=\"round\"></path></svg></div>";

    [Inject]
    private IDispatcher Dispatcher { get; set; } = null!;

    [Inject]
    private IState<CompanySelectionState> CompanySelectionState { get; set; } = null!;

    /// <summary>
    /// Supplies the adornment icon, input type and click handler that show or hide the password
    /// field in the add-company form.
    /// </summary>
    [Inject]
    private Utilities.PasswordVisibility PasswordVisibility { get; set; } = null!;

    /// <summary>
    /// One-shot guard for the automatic add-company prompt: it stays true until OnAfterRenderAsync
    /// first sees the store initialized, so the prompt can open at most once per component
    /// instance, even if every company is later removed.
    /// </summary>
    private bool _canAutoShowAddCompanyModal = true;

    /// <summary>
    /// Each show flag is read in BuildRenderTree; handlers set them, and the render Blazor runs
    /// after an EventCallback applies the change.
    /// </summary>
    private bool _showCompanyMenu;

    private bool _showSwitchCompanyModal;

    private bool _showAddCompanyModal;

    private bool _showRemoveCompanyModal;

    private bool _showDeleteCompanyModal;

    /// <summary>
    /// Replaced with a fresh NewCompany every time the add modal opens, so a reopened form starts
    /// empty; it holds null until ShowAddCompanyModal first runs.
    /// </summary>
    private NewCompany _addCompanyModel = null!;

    /// <summary>
    /// Shared by the remove and delete modals: built when the remove modal opens, and the same
    /// object, including its DeleteExporterData choice, is what the delete step dispatches.
    /// </summary>
    private RemoveCompany _removeCompanyModel = null!;

    /// <summary>
    /// Requests the company list only when the store is not yet initialized, so remounting the
    /// component after the list has loaded does not fetch it again.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (!CompanySelectionState.Value.Initialized)
        {
            Dispatcher.Dispatch(new ListCompaniesAction());
        }

        await Task.CompletedTask
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Checks after every render, not only the first, because the store may report Initialized
    /// several renders later. Example: first render, not initialized, nothing happens; later the
    /// list loads with 0 items, so the add modal opens and a re-render is requested; with 3 items
    /// the guard is just cleared.
    /// </summary>
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        if (CompanySelectionState.Value.Initialized && _canAutoShowAddCompanyModal)
        {
            if (CompanySelectionState.Value.Items.Count == 0)
            {
                ShowAddCompanyModal();
                // The flag is set after rendering, so render again to show the modal.
                StateHasChanged();
            }

            // Cleared whether or not the modal was opened, so a list that becomes empty later
            // never reopens the prompt automatically.
            _canAutoShowAddCompanyModal = false;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Bound to the whole menu button, so a second click closes a menu that is already open.
    /// </summary>
    private void ToggleCompanyMenu()
    {
        _showCompanyMenu = !_showCompanyMenu;
    }

    private void CloseCompanyMenu()
    {
        _showCompanyMenu = false;
    }

    /// <summary>
    /// Closes the menu as the modal opens, so the menu is not left showing behind the overlay.
    /// </summary>
    private void ShowSwitchCompanyModal()
    {
        _showSwitchCompanyModal = true;
        CloseCompanyMenu();
    }

    private void CloseSwitchCompanyModal()
    {
        _showSwitchCompanyModal = false;
    }

    /// <summary>
    /// The modal closes right after dispatching and does not wait for the store to apply the
    /// selection.
    /// </summary>
    private void SelectCompany(string companyName)
    {
        Dispatcher.Dispatch(new SelectCompanyAction(companyName));

        CloseSwitchCompanyModal();
    }

    /// <summary>
    /// Uses the selected company name as it stands at click time, then hides the menu.
    /// </summary>
    private void RefreshLicenses()
    {
        Dispatcher.Dispatch(new RefreshLicensesAction(CompanySelectionState.Value.SelectedCompanyName));

        CloseCompanyMenu();
    }

    /// <summary>
    /// Dispatches the current form values without closing the modal or running validation; the Test
    /// Connection button is not a submit button, so EditForm validation does not fire.
    /// </summary>
    private void TestConnection()
    {
        Dispatcher.Dispatch(new TestConnectionAction(_addCompanyModel));
    }

    /// <summary>
    /// A new model on each open discards whatever was typed the last time the form was used.
    /// </summary>
    private void ShowAddCompanyModal()
    {
        CloseCompanyMenu();

        _showAddCompanyModal = true;

        _addCompanyModel = new NewCompany();
    }

    private void CloseAddCompanyModal()
    {
        _showAddCompanyModal = false;
    }

    /// <summary>
    /// Wired to EditForm OnValidSubmit, so it runs only after DataAnnotations validation passes;
    /// the modal closes immediately, not after the store reports a result.
    /// </summary>
    private void AddCompany()
    {
        Dispatcher.Dispatch(new CreateCompanyAction(_addCompanyModel));

        CloseAddCompanyModal();
    }

    /// <summary>
    /// Takes a snapshot of the selected company name when the modal opens; the confirmation text
    /// and the dispatched action both use this copy.
    /// </summary>
    private void ShowRemoveCompanyModal()
    {
        _showRemoveCompanyModal = true;

        _removeCompanyModel = new RemoveCompany
        {
            CompanyName = CompanySelectionState.Value.SelectedCompanyName,
        };

        CloseCompanyMenu();
    }

    private void CloseRemoveCompanyModal()
    {
        _showRemoveCompanyModal = false;
    }

    /// <summary>
    /// Chooses between one and two steps. With DeleteExporterData unticked, RemoveCompanyAction is
    /// dispatched now; with it ticked, nothing is dispatched yet and the delete confirmation opens
    /// instead. Either way the remove modal closes, so only one overlay stays visible.
    /// </summary>
    private void RemoveCompany()
    {
        if (_removeCompanyModel.DeleteExporterData)
        {
            ShowDeleteCompanyModal();
        }
        else
        {
            Dispatcher.Dispatch(new RemoveCompanyAction(_removeCompanyModel));
        }

        CloseRemoveCompanyModal();
    }

    private void ShowDeleteCompanyModal()
    {
        _showDeleteCompanyModal = true;
    }

    private void CloseDeleteCompanyModal()
    {
        _showDeleteCompanyModal = false;
    }

    /// <summary>
    /// Dispatches the same action type as a plain removal; the model's DeleteExporterData being
    /// true is what carries the deletion request.
    /// </summary>
    private void DeleteCompany()
    {
        Dispatcher.Dispatch(new RemoveCompanyAction(_removeCompanyModel));

        CloseDeleteCompanyModal();
    }

    /// <summary>
    /// Each helper is wrapped in its own region, so helpers can number their frames from 0 without
    /// clashing with one another. Sequence numbers are fixed per call site so the diff stays
    /// stable. The menu is added only while open, but the four overlays are always in the tree, and
    /// their Visible parameter decides what shows.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenRegion(0);
        RenderCompanyMenuButton(builder);
        builder.CloseRegion();

        if (_showCompanyMenu)
        {
            builder.OpenRegion(1);
            RenderCompanyMenu(builder);
            builder.CloseRegion();
        }

        // The VisibleChanged lambda writes MudOverlay's visibility reports back into the matching
        // flag, keeping the field and the overlay in step.
        RenderOverlay(builder, 2, _showSwitchCompanyModal, value => _showSwitchCompanyModal = value, RenderSwitchCompanyModal);

        // The add, remove and delete modals share RenderFormModal; the delete modal reuses
        // _removeCompanyModel so it acts on the choice made in the remove form.
        RenderOverlay(builder, 3, _showAddCompanyModal, value => _showAddCompanyModal = value, overlayBuilder =>
            RenderFormModal(overlayBuilder, CloseAddCompanyModal, _addCompanyModel, AddCompany, RenderAddCompanyCard));

        RenderOverlay(builder, 4, _showRemoveCompanyModal, value => _showRemoveCompanyModal = value, overlayBuilder =>
            RenderFormModal(overlayBuilder, CloseRemoveCompanyModal, _removeCompanyModel, RemoveCompany, RenderRemoveCompanyCard));

        RenderOverlay(builder, 5, _showDeleteCompanyModal, value => _showDeleteCompanyModal = value, overlayBuilder =>
            RenderFormModal(overlayBuilder, CloseDeleteCompanyModal, _removeCompanyModel, DeleteCompany, RenderDeleteCompanyCard));
    }

    /// <summary>
    /// Shows the first character of the selected name, or "?" when the name is null, empty or
    /// whitespace; for example "Example Ltd" shows "E". A name with a leading space shows that
    /// space.
    /// </summary>
    private void RenderCompanyMenuButton(RenderTreeBuilder builder)
    {
        var selectedCompanyName = CompanySelectionState.Value.SelectedCompanyName;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "company-menu-button-container");
        // The handler sits on the outer container, so clicking either the letter or the chevron
        // toggles the menu.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleCompanyMenu));

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "company-selection-button");
        builder.OpenElement(5, "span");
        builder.AddContent(6, string.IsNullOrWhiteSpace(selectedCompanyName) ? "?" : selectedCompanyName.First().ToString());
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<MudIcon>(7);
        builder.AddAttribute(8, "Class", "ml-2");
        builder.AddAttribute(9, "Style", "color: var(--text-25)");
        builder.AddAttribute(10, "Icon", Icons.Material.Filled.KeyboardArrowDown);
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// The switch, refresh and remove entries appear only while a company is selected; Add Company
    /// is always offered, so an empty list still has a way forward.
    /// </summary>
    private void RenderCompanyMenu(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "company-menu-container");

        if (!string.IsNullOrWhiteSpace(CompanySelectionState.Value.SelectedCompanyName))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "switch-company-button");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowSwitchCompanyModal));
            builder.OpenElement(5, "div");
            builder.AddMarkupContent(6, "<span>Switch company</span>\n                    ");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "small");
            builder.AddContent(9, CompanySelectionState.Value.SelectedCompanyName);
            builder.CloseElement();
            // Sequence 17 is taken only here and opens a region, so the status span's frames
            // cannot clash with this method's other numbers.
            RenderSelectedCompanyStatus(builder, 17);
            builder.CloseElement();
            builder.AddMarkupContent(10, SwitchCompanyArrowMarkup);
            builder.CloseElement();

            builder.AddMarkupContent(11, "<hr>");
            RenderMenuItem(builder, 12, "Refresh licences", RefreshLicenses);
            builder.AddMarkupContent(13, "<hr>");
            RenderMenuItem(builder, 14, "Remove Company", ShowRemoveCompanyModal);
            builder.AddMarkupContent(15, "<hr>");
        }

        RenderMenuItem(builder, 16, "Add Company", ShowAddCompanyModal);

        builder.CloseElement();
    }

    /// <summary>
    /// Shows the selected company's status code and, when set, its error message.
    /// </summary>
    private void RenderSelectedCompanyStatus(RenderTreeBuilder builder, int sequence)
    {
        // SelectedCompany may be null; status is then null as well, and the span renders with no
        // text.
        var status = CompanySelectionState.Value.SelectedCompany?.InitializationStatus;

        builder.OpenRegion(sequence);
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "small company-status");
        // The interpolated branch runs only when ErrorMessage has non-whitespace text, which
        // implies status is not null. Example: a status code with the message "timeout" shows
        // "<code>: timeout", while a blank message shows the code alone.
        builder.AddContent(2, string.IsNullOrWhiteSpace(status?.ErrorMessage) ? status?.StatusCode.ToString() : $"{status.StatusCode}: {status.ErrorMessage}");
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The region lets every menu item reuse sequence numbers 0 to 3 while the caller gives each
    /// item a distinct outer number.
    /// </summary>
    private void RenderMenuItem(RenderTreeBuilder builder, int sequence, string text, Action onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(2, "class", "company-menu-item");
        builder.AddContent(3, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// MudOverlay is always rendered and is told whether to show through Visible; content is passed
    /// as ChildContent, so the modal body comes from the caller.
    /// </summary>
    private void RenderOverlay(RenderTreeBuilder builder, int sequence, bool visible, Action<bool> visibleChanged, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudOverlay>(0);
        builder.AddAttribute(1, "DarkBackground", true);
        builder.AddAttribute(2, "Visible", visible);
        builder.AddAttribute(3, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visibleChanged));
        builder.AddAttribute(4, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Companies are listed by Name using the default string ordering, without changing the store's
    /// list.
    /// </summary>
    private void RenderSwitchCompanyModal(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "switch-company-modal");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "switch-company-modal-header");
        builder.AddMarkupContent(4, "<h2>Switch Company</h2>");
        builder.OpenElement(5, "svg");
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseSwitchCompanyModal));
        builder.AddAttribute(7, "class", "switch-company-modal-header-svg");
        builder.AddAttribute(8, "width", "16");
        builder.AddAttribute(9, "height", "16");
        builder.AddAttribute(10, "viewBox", "0 0 16 16");
        builder.AddAttribute(11, "fill", "none");
        builder.AddAttribute(12, "xmlns", "http://www.w3.org/2000/svg");
        builder.AddMarkupContent(13, CloseIconPathMarkup);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "switch-company-modal-body");
        builder.AddMarkupContent(16, "<h3>Which company do you want to view?</h3>");

        foreach (var company in CompanySelectionState.Value.Items.OrderBy(z => z.Name))
        {
            // Every card uses the same sequence numbers, so between renders cards are matched by
            // position in the sorted order.
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "switch-company-card");
            // The foreach variable is new on each iteration, so each card's lambda captures its
            // own company and selects that name.
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCompany(company.Name)));
            builder.OpenElement(20, "span");
            builder.AddContent(21, company.Name);
            builder.CloseElement();
            builder.AddMarkupContent(22, CompanyCardArrowMarkup);
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The close button sits outside the EditForm, so closing never submits. Submit goes through
    /// OnValidSubmit, and with DataAnnotationsValidator inside, the submit action runs only when
    /// the model's validation attributes pass.
    /// </summary>
    private void RenderFormModal(RenderTreeBuilder builder, Action close, object model, Action submit, RenderFragment cardContent)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "create-company");

        builder.OpenComponent<MudIconButton>(2);
        builder.AddAttribute(3, "Icon", Icons.Material.Filled.Close);
        builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, close));
        builder.AddAttribute(5, "Class", "ma-0 pa-0");
        builder.CloseComponent();

        builder.OpenComponent<EditForm>(6);
        builder.AddAttribute(7, "Model", model);
        builder.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, submit));
        // The EditContext argument is not read; the form body is always the validator followed by
        // a flat MudCard holding cardContent.
        builder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(0);
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<MudCard>(1);
            formBuilder.AddAttribute(2, "Elevation", 0);
            formBuilder.AddAttribute(3, "ChildContent", cardContent);
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Each field is bound by a Value and ValueChanged pair writing straight into _addCompanyModel,
    /// and its For expression ties it to that property's validation messages.
    /// </summary>
    private void RenderAddCompanyCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardContent>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudTextField<string>>(0);
            contentBuilder.AddAttribute(1, "Label", "Company name");
            contentBuilder.AddAttribute(2, "For", (Expression<Func<string>>)(() => _addCompanyModel.CompanyName));
            contentBuilder.AddAttribute(3, "Required", true);
            contentBuilder.AddAttribute(4, "Value", _addCompanyModel.CompanyName);
            contentBuilder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _addCompanyModel.CompanyName = value));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<MudTextField<string>>(6);
            contentBuilder.AddAttribute(7, "Label", "SQL Server");
            contentBuilder.AddAttribute(8, "For", (Expression<Func<string>>)(() => _addCompanyModel.SqlServer));
            contentBuilder.AddAttribute(9, "Value", _addCompanyModel.SqlServer);
            contentBuilder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _addCompanyModel.SqlServer = value));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<MudTextField<string>>(11);
            contentBuilder.AddAttribute(12, "Label", "Database");
            contentBuilder.AddAttribute(13, "For", (Expression<Func<string>>)(() => _addCompanyModel.Database));
            contentBuilder.AddAttribute(14, "Value", _addCompanyModel.Database);
            contentBuilder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _addCompanyModel.Database = value));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<MudTextField<string>>(16);
            contentBuilder.AddAttribute(17, "Label", "User");
            contentBuilder.AddAttribute(18, "For", (Expression<Func<string>>)(() => _addCompanyModel.User));
            // User and Password are disabled while UseWindowsAuth is ticked; values typed earlier
            // remain in the model and are still dispatched.
            contentBuilder.AddAttribute(19, "Disabled", _addCompanyModel.UseWindowsAuth);
            contentBuilder.AddAttribute(20, "Value", _addCompanyModel.User);
            contentBuilder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _addCompanyModel.User = value));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<MudTextField<string>>(22);
            contentBuilder.AddAttribute(23, "Label", "Password");
            contentBuilder.AddAttribute(24, "For", (Expression<Func<string>>)(() => _addCompanyModel.Password));
            contentBuilder.AddAttribute(25, "Disabled", _addCompanyModel.UseWindowsAuth);
            contentBuilder.AddAttribute(26, "Adornment", Adornment.End);
            // The icon and input type are read on each render, so after the adornment click runs
            // the helper's handler, this component re-renders and picks up the new values.
            contentBuilder.AddAttribute(27, "AdornmentIcon", PasswordVisibility.AdornmentIcon);
            contentBuilder.AddAttribute(28, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, PasswordVisibility.OnAdornmentClick));
            contentBuilder.AddAttribute(29, "InputType", PasswordVisibility.InputType);
            contentBuilder.AddAttribute(30, "Value", _addCompanyModel.Password);
            contentBuilder.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _addCompanyModel.Password = value));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<MudCheckBox<bool>>(32);
            contentBuilder.AddAttribute(33, "Label", "Use Windows Auth");
            contentBuilder.AddAttribute(34, "For", (Expression<Func<bool>>)(() => _addCompanyModel.UseWindowsAuth));
            contentBuilder.AddAttribute(35, "Value", _addCompanyModel.UseWindowsAuth);
            contentBuilder.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _addCompanyModel.UseWindowsAuth = value));
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardActions>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(actionsBuilder =>
        {
            // Only "Add" is a submit button, so only it triggers validation and AddCompany.
            RenderSubmitButton(actionsBuilder, 0, "Add");

            actionsBuilder.OpenComponent<MudButton>(1);
            actionsBuilder.AddAttribute(2, "ButtonType", ButtonType.Button);
            actionsBuilder.AddAttribute(3, "Variant", Variant.Filled);
            actionsBuilder.AddAttribute(4, "Class", "ml-1 secondary-button");
            actionsBuilder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TestConnection));
            actionsBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "Test Connection")));
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The checkbox here sets DeleteExporterData, which RemoveCompany uses to decide whether a
    /// second confirmation follows; submitting runs RemoveCompany.
    /// </summary>
    private void RenderRemoveCompanyCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardHeader>(0);
        builder.AddAttribute(1, "CardHeaderContent", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.OpenComponent<MudText>(0);
            headerBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(0, "Are you sure you want to remove ");
                textBuilder.AddContent(1, _removeCompanyModel.CompanyName);
                textBuilder.AddContent(2, "?");
            }));
            headerBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardContent>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudCheckBox<bool>>(0);
            contentBuilder.AddAttribute(1, "Label", "Also remove Exporter database objects");
            contentBuilder.AddAttribute(2, "For", (Expression<Func<bool>>)(() => _removeCompanyModel.DeleteExporterData));
            contentBuilder.AddAttribute(3, "Value", _removeCompanyModel.DeleteExporterData);
            contentBuilder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _removeCompanyModel.DeleteExporterData = value));
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardActions>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(actionsBuilder => RenderSubmitButton(actionsBuilder, 0, "Remove")));
        builder.CloseComponent();
    }

    /// <summary>
    /// The confirmation shown before removal with data deletion; its submit runs DeleteCompany,
    /// which dispatches the shared remove model.
    /// </summary>
    private void RenderDeleteCompanyCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardHeader>(0);
        builder.AddAttribute(1, "CardHeaderContent", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.OpenComponent<MudText>(0);
            headerBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(0, "Are you sure you want to delete Exporter database objects from ");
                textBuilder.AddContent(1, _removeCompanyModel.CompanyName);
                textBuilder.AddContent(2, "?");
            }));
            headerBuilder.CloseComponent();

            headerBuilder.OpenComponent<MudText>(2);
            headerBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(0, "This will delete tables in the spexp schema and triggers which write to those tables.")));
            headerBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardActions>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(actionsBuilder => RenderSubmitButton(actionsBuilder, 0, "Delete")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static because it reads no component state; the region lets callers place the button at any
    /// sequence while its inner frames stay numbered from 0.
    /// </summary>
    private static void RenderSubmitButton(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        builder.AddAttribute(1, "ButtonType", ButtonType.Submit);
        builder.AddAttribute(2, "Variant", Variant.Filled);
        builder.AddAttribute(3, "Class", "ml-auto primary-button");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
