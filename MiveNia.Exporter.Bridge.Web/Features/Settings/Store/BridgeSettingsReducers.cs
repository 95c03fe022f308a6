/*
 * Defines the Fluxor actions for loading and saving bridge settings, a Business Central OAuth
 * login and fetching companies, plus reducers that turn the get, save and companies actions into
 * new BridgeSettingsState copies. Each flow follows a request, success, failure pattern: the
 * request reducer sets Loading, success stores the returned data, and failure copies Exception and
 * Message from the FailureAction base record. Every reducer uses a record with-expression, so
 * state is replaced rather than mutated.
 */
using AutoMapper;
using Fluxor;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Store;

public record GetBridgeSettingsFailureAction : FailureAction;

public record SaveBridgeSettingsAction(BridgeSettings BridgeSettings);

public record SaveBridgeSettingsSuccessAction(BridgeSettings BridgeSettings);

public record SaveBridgeSettingsFailureAction : FailureAction;

public record BusinessCentralOAuthLoginAction(BridgeSettings BridgeSettings);

public record BusinessCentralOAuthLoginSuccessAction(string Message);

public record BusinessCentralOAuthLoginFailureAction : FailureAction;

public record GetCompaniesAction;

public record GetCompaniesSuccessAction(List<Company> Companies);

public record GetCompaniesFailureAction : FailureAction;

/// <summary>
/// Loading is one flag shared by all three flows, so when requests overlap, the first one to finish
/// clears it.
/// </summary>
public static class BridgeSettingsReducers
{
    #region Get Bridge Settings
    /// <summary>
    /// Clears settings and companies and sets Initialized false, so the view shows no stale data
    /// before success arrives; after a failure Initialized stays false.
    /// </summary>
    [ReducerMethod]
    public static BridgeSettingsState OnGetSettings(BridgeSettingsState state, GetBridgeSettingsAction action)
        => state with { Loading = true, Initialized = false, BridgeSettings = new(), Companies = new() };

    [ReducerMethod]
    public static BridgeSettingsState OnGetSettingsSuccess(BridgeSettingsState state, GetBridgeSettingsSuccessAction action)
        => state with { Loading = false, Initialized = true, BridgeSettings = action.BridgeSettings, Companies = action.Companies };

    /// <summary>
    /// BridgeSettings and Companies are left untouched, which after OnGetSettings means the empty
    /// instances.
    /// </summary>
    [ReducerMethod]
    public static BridgeSettingsState OnGetSettingsFailure(BridgeSettingsState state, GetBridgeSettingsFailureAction action)
        => state with { Loading = false, Exception = action.Exception, Message = action.Message };
    #endregion

    #region Save Bridge Settings
    [ReducerMethod]
    public static BridgeSettingsState OnSaveSettings(BridgeSettingsState state, SaveBridgeSettingsAction action)
        => state with { Loading = true };

    /// <summary>
    /// Only the settings are replaced; the previously loaded company list is kept.
    /// </summary>
    [ReducerMethod]
    public static BridgeSettingsState OnSaveSettingsSuccess(BridgeSettingsState state, SaveBridgeSettingsSuccessAction action)
        => state with { Loading = false, BridgeSettings = action.BridgeSettings };

    [ReducerMethod]
    public static BridgeSettingsState OnSaveSettingsFailure(BridgeSettingsState state, SaveBridgeSettingsFailureAction action)
        => state with { Loading = false, Exception = action.Exception, Message = action.Message };
    #endregion

    #region Get Companies
    /// <summary>
    /// Emptying the list up front means a failure leaves no companies rather than the previous
    /// ones.
    /// </summary>
    [ReducerMethod]
    public static BridgeSettingsState OnGetCompanies(BridgeSettingsState state, GetCompaniesAction action)
        => state with { Loading = true, Companies = new() };

    [ReducerMethod]
    public static BridgeSettingsState OnGetCompaniesSuccess(BridgeSettingsState state, GetCompaniesSuccessAction action)
        => state with { Loading = false, Companies = action.Companies };

    [ReducerMethod]
    public static BridgeSettingsState OnGetCompaniesFailure(BridgeSettingsState state, GetCompaniesFailureAction action)
        => state with { Loading = false, Exception = action.Exception, Message = action.Message };
    #endregion
}
