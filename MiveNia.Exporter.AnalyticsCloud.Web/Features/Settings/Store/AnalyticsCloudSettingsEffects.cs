/*
 * Runs the side effects of the settings store: it loads and saves through the settings client and
 * reloads when a company is selected. Each client call ends by dispatching either a success action
 * carrying the returned settings or a failure action carrying the exception and a fixed message,
 * which the reducers turn into state. The company-selection handler reads both the settings state
 * and the company-selection state to decide whether a reload is needed.
 */
using Fluxor;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Clients;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Store;

public class AnalyticsCloudSettingsEffects
{
    private readonly IAnalyticsCloudSettingsClient _settingsClient;
    private readonly IState<AnalyticsCloudSettingsState> _settingsState;
    private readonly IState<CompanySelectionState> _companySelectionState;
    
    public AnalyticsCloudSettingsEffects(IAnalyticsCloudSettingsClient settingsClient, IState<AnalyticsCloudSettingsState> settingsState, IState<CompanySelectionState> companySelectionState)
    {
        _settingsClient = settingsClient;
        _settingsState = settingsState;
        _companySelectionState = companySelectionState;
    }
    
    [EffectMethod]
    public async Task GetAnalyticsCloudSettings(GetAnalyticsCloudSettingsAction action, IDispatcher dispatcher)
    {
        // Every exception becomes a failure action, so the Loading flag raised by OnGetSettings is
        // cleared whether the call succeeds or fails.
        try
        {
            var settings = await _settingsClient.GetAnalyticsCloudSettingsAsync().ConfigureAwait(false);
            
            dispatcher.Dispatch(new GetAnalyticsCloudSettingsSuccessAction(settings));
        }
        catch (Exception e)
        {
            dispatcher.Dispatch(new GetAnalyticsCloudSettingsFailureAction
            {
                Exception = e,
                Message = "Failed to load Analytics Cloud settings."
            });
        }
    }
    
    [EffectMethod]
    public async Task SaveAnalyticsCloudSettings(SaveAnalyticsCloudSettingsAction action, IDispatcher dispatcher)
    {
        try
        {
            // The settings the client returns, not the edited ones, become the state's settings on
            // success.
            var settings = await _settingsClient.SaveAnalyticsCloudSettingsAsync(action.AnalyticsCloudSettings).ConfigureAwait(false);
            
            dispatcher.Dispatch(new SaveAnalyticsCloudSettingsSuccessAction(settings));
        }
        catch (Exception e)
        {
            dispatcher.Dispatch(new SaveAnalyticsCloudSettingsFailureAction
            {
                Exception = e,
                Message = "Failed to save Analytics Cloud settings."
            });
        }
    }
    
    [EffectMethod]
    public Task LoadConfigFromCompanySelection(SelectCompanyAction action, IDispatcher dispatcher)
    {
        // No reload happens before the first load has finished or when the selected company name
        // is empty or only whitespace.
        if (!_settingsState.Value.Initialized || string.IsNullOrWhiteSpace(action.CompanyName))
        {
            return Task.CompletedTask;
        }
        
        // If the company or its "analytics-cloud" integration is not found, isConflicted is false
        // and a reload is dispatched.
        var selectedCompany = _companySelectionState.Value.Items.Find(z => z.Name == action.CompanyName);
        var integration = selectedCompany?.Integrations.Find(z => z.Id == Integration.Id);
        var isConflicted = integration?.InitializationStatus.StatusCode == StatusCode.Conflicted;

        // Only an integration whose initialization status is Conflicted needs no reload.
        if (isConflicted)
        {
            return Task.CompletedTask;
        }

        // The load reducer clears the current settings and shows the overlay until this reload
        // completes.
        dispatcher.Dispatch(new GetAnalyticsCloudSettingsAction());
        
        return Task.CompletedTask;
    }
}
