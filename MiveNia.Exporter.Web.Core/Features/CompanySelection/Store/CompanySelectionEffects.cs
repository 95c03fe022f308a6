/*
 * Fluxor side effects for company selection. Each method reacts to one action, calls the company
 * client or local storage, and dispatches further actions. Client calls are wrapped so that an
 * exception becomes a failure action with a fixed message. Several effects chain together: a
 * successful list load picks a selected company, and every selection is written to local storage.
 * A created company becomes selected, removing the selected company moves the selection to one
 * that remains, and a license refresh triggers a claims refresh. The current state is read through
 * the injected state object.
 */
using Blazored.LocalStorage;
using Fluxor;
using MudBlazor;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Clients;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

public class CompanySelectionEffects
{
    private readonly ICompanyClient _companyClient;
    private readonly IState<CompanySelectionState> _state;
    private readonly ILocalStorageService _localStorageService;
    private readonly ISnackbar _snackbar;

    public CompanySelectionEffects(ICompanyClient companyClient, IState<CompanySelectionState> state, ILocalStorageService localStorageService, ISnackbar snackbar)
    {
        _companyClient = companyClient;
        _state = state;
        _localStorageService = localStorageService;
        _snackbar = snackbar;
    }

    [EffectMethod]
    public Task ShowConnectionSuccessSnack(TestConnectionSuccessAction action, IDispatcher dispatcher)
    {
        _snackbar.Add("Valid Connection!", Severity.Success);

        return Task.CompletedTask;
    }

    [EffectMethod]
    public async Task TestConnection(TestConnectionAction action, IDispatcher dispatcher)
    {
        try
        {
            var (success, message) = await _companyClient.TestConnectionAsync(action.Company).ConfigureAwait(false);

            if (success)
                dispatcher.Dispatch(new TestConnectionSuccessAction());
            else
                dispatcher.Dispatch(new TestConnectionFailureAction { Message = message });
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new TestConnectionFailureAction
            {
                Exception = ex,
                Message = "Test connection failed."
            });
        }
    }

    [EffectMethod]
    public async Task ListCompanies(ListCompaniesAction action, IDispatcher dispatcher)
    {
        try
        {
            var companies = await _companyClient.ListCompaniesAsync().ConfigureAwait(false);

            dispatcher.Dispatch(new ListCompaniesSuccessAction { Items = companies });
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new ListCompaniesFailureAction
            {
                Exception = ex,
                Message = "Failed to load companies."
            });
        }
    }

    [EffectMethod]
    public async Task SetSelectedCompanyFromStorage(ListCompaniesSuccessAction action, IDispatcher dispatcher)
    {
        var companiesList = action.Items.ToList();
        // Reads the key that PersistSelectedCompany writes.
        var storedCompanyName = await _localStorageService.GetItemAsync<string?>(LocalStorageKeys.SelectedCompany).ConfigureAwait(false);
        var selectedCompanyName = default(string);

        if (!string.IsNullOrWhiteSpace(storedCompanyName) && string.IsNullOrWhiteSpace(_state.Value.SelectedCompanyName))
        {
            selectedCompanyName = storedCompanyName;
        }
        else
        {
            selectedCompanyName = _state.Value.SelectedCompanyName;
        }

        if (!(companiesList.Any(z => z.Name == selectedCompanyName)))
        {
            if (companiesList.Count > 0)
            {
                selectedCompanyName = companiesList[0].Name;
            }
            else
            {
                selectedCompanyName = string.Empty;
            }
        }

        // This is dispatched even when the selection is unchanged, which also makes
        // PersistSelectedCompany write it back to storage.
        dispatcher.Dispatch(new SelectCompanyAction(selectedCompanyName));
    }

    [EffectMethod]
    public async Task PersistSelectedCompany(SelectCompanyAction action, IDispatcher dispatcher)
    {
        // This runs for every selection, including an empty name. An empty stored name is ignored
        // on the next load because of the whitespace check in SetSelectedCompanyFromStorage.
        await _localStorageService.SetItemAsync(LocalStorageKeys.SelectedCompany, action.CompanyName).ConfigureAwait(false);
    }

    [EffectMethod]
    public async Task CreateCompany(CreateCompanyAction action, IDispatcher dispatcher)
    {
        try
        {
            var createdCompany = await _companyClient.CreateCompanyAsync(action.Company).ConfigureAwait(false);

            dispatcher.Dispatch(new CreateCompanySuccessAction(createdCompany));
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new CreateCompanyFailureAction
            {
                Exception = ex,
                Message = "Failed to create company."
            });
        }
    }

    [EffectMethod]
    public async Task SelectNewCompany(CreateCompanySuccessAction action, IDispatcher dispatcher)
    {
        // The company returned by the client becomes selected, and PersistSelectedCompany then
        // stores it.
        dispatcher.Dispatch(new SelectCompanyAction(action.company.Name));

        await Task.CompletedTask.ConfigureAwait(false);
    }

    [EffectMethod]
    public async Task RemoveCompany(RemoveCompanyAction action, IDispatcher dispatcher)
    {
        try
        {
            var (companyName, message) = await _companyClient.RemoveCompanyAsync(action.Company).ConfigureAwait(false);

            dispatcher.Dispatch(new RemoveCompanySuccessAction(companyName, message));
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new RemoveCompanyFailureAction
            {
                Exception = ex,
                Message = "Failed to remove company."
            });
        }
    }

    [EffectMethod]
    public Task UpdateSelectedCompany(RemoveCompanySuccessAction action, IDispatcher dispatcher)
    {
        if (_state.Value.SelectedCompanyName == action.CompanyName)
        {
            var firstRemainingCompany = _state.Value.Items.FirstOrDefault(company => company.Name != action.CompanyName);

            dispatcher.Dispatch(new SelectCompanyAction(firstRemainingCompany?.Name ?? string.Empty));
        }

        // A removal can succeed and still report an error. That error is raised as a general
        // failure action after the selection has been updated.
        if (!string.IsNullOrWhiteSpace(action.ErrorMessage))
        {
            dispatcher.Dispatch(new FailureAction { Message = "Company was removed with an error: " + action.ErrorMessage });
        }

        return Task.CompletedTask;
    }

    [EffectMethod]
    public async Task RefreshLicenses(RefreshLicensesAction action, IDispatcher dispatcher)
    {
        try
        {
            var company = await _companyClient.RefreshLicensesAsync(action.CompanyName).ConfigureAwait(false);
            
            dispatcher.Dispatch(new RefreshLicensesSuccessAction(company));
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new RefreshLicensesFailureAction
            {
                Exception = ex,
                Message = "Failed to refresh licenses."
            });
        }
    }

    [EffectMethod]
    public async Task ReinitializeCompany(ReinitializeCompanyAction action, IDispatcher dispatcher)
    {
        try
        {
            var company = await _companyClient.ReinitializeCompany(action.CompanyName).ConfigureAwait(false);
            
            dispatcher.Dispatch(new ReinitializeCompanySuccessAction(company));
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new ReinitializeCompanyFailureAction
            {
                Exception = ex,
                Message = "Failed to reinitialize."
            });
        }
    }

    [EffectMethod]
    public Task TriggerRefreshClaims(RefreshLicensesSuccessAction action, IDispatcher dispatcher)
    {
        dispatcher.Dispatch(new RefreshClaimsAction());

        return Task.CompletedTask;
    }
}
