/*
 * Holds the key under which the selected company is kept in local storage.
 */
namespace MiveNia.Exporter.Web.Core.Features.CompanySelection;

public static class LocalStorageKeys
{
    public const string SelectedCompany = "selected-company";
}
