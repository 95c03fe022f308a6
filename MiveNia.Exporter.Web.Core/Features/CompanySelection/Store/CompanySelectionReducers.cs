/*
 * Fluxor calls these static reducers with the current CompanySelectionState and a dispatched
 * action. Each one returns a new record built with `with` and never changes the old one. Start
 * actions set Loading. Success actions clear Loading and rebuild Items, either wholesale or
 * through Replace, which swaps in a company by name. Every failure goes through Fail, which keeps
 * the list and records the error. SelectedCompanyName, set only by SelectCompanyAction, is the
 * value JobClient sends with each call.
 */
using Fluxor;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

/// <summary>
/// Stores the company list, the selection and the load flags; the effects only call the client.
/// </summary>
public static class CompanySelectionReducers
{
    /// <summary>
    /// Initialized is left as it is, so it stays false until the first list succeeds.
    /// </summary>
    [ReducerMethod]
    public static CompanySelectionState OnListCompanies(CompanySelectionState state, ListCompaniesAction action) =>
        state with { Loading = true };

    /// <summary>
    /// The whole list is replaced, so companies missing from the new result disappear. ToList gives
    /// the state its own copy.
    /// </summary>
    [ReducerMethod]
    public static CompanySelectionState OnListCompaniesSuccess(CompanySelectionState state, ListCompaniesSuccessAction action) =>
        state with { Initialized = true, Loading = false, Items = action.Items.ToList() };

    /// <summary>
    /// The name is not checked against Items, and Loading is not touched.
    /// </summary>
    [ReducerMethod]
    public static CompanySelectionState OnSelectCompany(CompanySelectionState state, SelectCompanyAction action) =>
        state with { SelectedCompanyName = action.CompanyName };

    [ReducerMethod]
    public static CompanySelectionState OnCreateCompany(CompanySelectionState state, CreateCompanyAction action) =>
        state with { Loading = true };

    /// <summary>
    /// Loading is cleared before Replace runs, so it ends false even when the action carries a null
    /// company.
    /// </summary>
    [ReducerMethod]
    public static CompanySelectionState OnCreateCompanySuccess(CompanySelectionState state, CreateCompanySuccessAction action) =>
        Replace(state with { Loading = false }, action.company);

    [ReducerMethod]
    public static CompanySelectionState OnRemoveCompany(CompanySelectionState state, RemoveCompanyAction action) =>
        state with { Loading = true };

    /// <summary>
    /// Removes every entry with that exact, case-sensitive name. SelectedCompanyName is not
    /// cleared, even if it named the removed company.
    /// </summary>
    [ReducerMethod]
    public static CompanySelectionState OnRemoveCompanySuccess(CompanySelectionState state, RemoveCompanySuccessAction action) =>
        state with { Loading = false, Items = state.Items.Where(z => z.Name != action.CompanyName).ToList() };

    /// <summary>
    /// Loading is not touched here. No reducer in this class sets it for a refresh or a
    /// reinitialize.
    /// </summary>
    [ReducerMethod]
    public static CompanySelectionState OnRefreshLicensesSuccess(CompanySelectionState state, RefreshLicensesSuccessAction action) =>
        Replace(state, action.Company);

    [ReducerMethod]
    public static CompanySelectionState OnReinitializeCompanySuccess(CompanySelectionState state, ReinitializeCompanySuccessAction action) =>
        Replace(state, action.Company);

    [ReducerMethod]
    public static CompanySelectionState OnListCompaniesFailure(CompanySelectionState state, ListCompaniesFailureAction action) => Fail(state, action);

    [ReducerMethod]
    public static CompanySelectionState OnCreateCompanyFailure(CompanySelectionState state, CreateCompanyFailureAction action) => Fail(state, action);

    [ReducerMethod]
    public static CompanySelectionState OnRemoveCompanyFailure(CompanySelectionState state, RemoveCompanyFailureAction action) => Fail(state, action);

    [ReducerMethod]
    public static CompanySelectionState OnTestConnectionFailure(CompanySelectionState state, TestConnectionFailureAction action) => Fail(state, action);

    [ReducerMethod]
    public static CompanySelectionState OnRefreshLicensesFailure(CompanySelectionState state, RefreshLicensesFailureAction action) => Fail(state, action);

    [ReducerMethod]
    public static CompanySelectionState OnReinitializeCompanyFailure(CompanySelectionState state, ReinitializeCompanyFailureAction action) => Fail(state, action);

    /// <summary>
    /// Puts the company in place of the one with its name, or adds it at the end; a null company changes
    /// nothing.
    /// </summary>
    private static CompanySelectionState Replace(CompanySelectionState state, Company company)
    {
        // Returns the same state instance, so nothing changes for subscribers.
        if (company is null)
            return state;

        // Copies the list so the previous state's Items is never mutated.
        var items = state.Items.ToList();
        // Finds the first entry with the same exact name. With Items [A, B], a new B replaces
        // index 1 to give [A, B]. A company C gets index -1 and is appended to give [A, B, C].
        var index = items.FindIndex(z => z.Name == company.Name);
        if (index < 0)
            items.Add(company);
        else
            items[index] = company;

        return state with { Items = items };
    }

    /// <summary>
    /// Items and Initialized are kept. Exception and Message stay set after a later success,
    /// because no success reducer resets them.
    /// </summary>
    private static CompanySelectionState Fail(CompanySelectionState state, FailureAction action) =>
        state with { Loading = false, Exception = action.Exception, Message = action.Message };
}
