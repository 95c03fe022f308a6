/*
 * Immutable records pairing requests with success results for refreshing licenses or claims,
 * testing a connection and reinitializing a company.
 */
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
public record RefreshLicensesAction(string CompanyName);

public record RefreshLicensesSuccessAction(Company Company);

public record RefreshClaimsAction();

public record TestConnectionAction(NewCompany Company);

/// <summary>
/// Unlike the other success records, this one carries no data.
/// </summary>
public record TestConnectionSuccessAction();

public record ReinitializeCompanyAction(string CompanyName);

public record ReinitializeCompanySuccessAction(Company Company);
