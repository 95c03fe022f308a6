/*
 * Turns each settings action into a new state record with a with-expression, so members not named
 * are carried over unchanged. A load clears the settings and Initialized and raises Loading, and
 * its success stores the fetched settings and sets Initialized. A save only raises Loading, and
 * its success replaces the settings with the ones the client returned. Both failure reducers clear
 * Loading and record the exception and message while keeping the current settings. Exception and
 * Message are set only by the failure reducers and are carried over unchanged by all the others.
 */
using Fluxor;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Models;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Store;

public static class AnalyticsCloudSettingsReducers
{
    [ReducerMethod]
    public static AnalyticsCloudSettingsState OnGetSettings(AnalyticsCloudSettingsState state, GetAnalyticsCloudSettingsAction action)
    {
        // The fresh settings object leaves the form fields empty while the load runs.
        return state with
        {
            Loading = true,
            Initialized = false,
            AnalyticsCloudSettings = new()
        };
    }
    
    [ReducerMethod]
    public static AnalyticsCloudSettingsState OnGetSettingsSuccess(AnalyticsCloudSettingsState state, GetAnalyticsCloudSettingsSuccessAction action)
    {
        return state with
        {
            Loading = false,
            Initialized = true,
            AnalyticsCloudSettings = action.AnalyticsCloudSettings,
        };
    }
    
    [ReducerMethod]
    public static AnalyticsCloudSettingsState OnGetSettingsFailure(AnalyticsCloudSettingsState state, GetAnalyticsCloudSettingsFailureAction action)
    {
        // Initialized stays false after a failed load, so the page dispatches another load on its
        // next first render.
        return state with
        {
            Loading = false,
            Exception = action.Exception,
            Message = action.Message,
        };
    }
    
    [ReducerMethod]
    public static AnalyticsCloudSettingsState OnSaveIntelligenceSettings(AnalyticsCloudSettingsState state, SaveAnalyticsCloudSettingsAction action)
    {
        // The settings are left as they are, so the form keeps showing the edits while the save
        // runs.
        return state with
        {
            Loading = true
        };
    }
    
    [ReducerMethod]
    public static AnalyticsCloudSettingsState OnSaveIntelligenceSettingsSuccess(AnalyticsCloudSettingsState state, SaveAnalyticsCloudSettingsSuccessAction action)
    {
        return state with
        {
            Loading = false,
            AnalyticsCloudSettings = action.AnalyticsCloudSettings,
        };
    }

    [ReducerMethod]
    public static AnalyticsCloudSettingsState OnSaveIntelligenceSettingsFailure(AnalyticsCloudSettingsState state, SaveAnalyticsCloudSettingsFailureAction action)
    {
        // Keeps the unsaved edits in state so they can be submitted again.
        return state with
        {
            Loading = false,
            Exception = action.Exception,
            Message = action.Message,
        };
    }
}
