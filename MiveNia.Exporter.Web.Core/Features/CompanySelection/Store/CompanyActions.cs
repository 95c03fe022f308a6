/*
 * Declares store action records for the results of listing companies and for failed company
 * operations; each adds nothing to its base record, so its type alone tells handlers which
 * operation it reports.
 */
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

public record ListCompaniesSuccessAction : ListSuccessAction<Company> {

}

public record ListCompaniesFailureAction : FailureAction
{

}

public record CreateCompanyFailureAction : FailureAction
{

}

public record RemoveCompanyFailureAction : FailureAction
{

}

public record TestConnectionFailureAction : FailureAction
{

}

public record RefreshLicensesFailureAction : FailureAction
{

}

public record ReinitializeCompanyFailureAction : FailureAction
{

}
