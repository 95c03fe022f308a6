using Fluxor;
using Microsoft.AspNetCore.Components.Authorization;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using System.Security.Claims;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection;

public class CompanyAuthenticationStateProvider : AuthenticationStateProvider, IDisposable
{
	private readonly IActionSubscriber _actionSubscriber;
	private readonly IState<CompanySelectionState> _companySelectionState;

	public CompanyAuthenticationStateProvider(IActionSubscriber actionSubscriber,
		IState<CompanySelectionState> companySelectionState)
    {
        _actionSubscriber = actionSubscriber;
		// Nothing is kept here; claims are recomputed from the store's selection on every read.
		_actionSubscriber.SubscribeToAction<SelectCompanyAction>(this, action =>
		{
			NotifyStateChanged();
		});
		// Recomputes claims for the same selection, picking up changed integration statuses.
		_actionSubscriber.SubscribeToAction<RefreshClaimsAction>(this, action =>
		{
			NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
		});

		this._companySelectionState = companySelectionState;
    }

	public void NotifyStateChanged() => NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());

	public override Task<AuthenticationState> GetAuthenticationStateAsync()
    {
		// No selection or an unknown name leaves claims null, giving an anonymous principal.
		// Reducers run before action subscribers, so a page rendered for the new selection
		// already sees its claims.
		var company = _companySelectionState.Value.SelectedCompany;
		// Each integration that is neither NoConnection nor Unlicensed yields one claim carrying
		// its Id.
		var claims = company?.Integrations
			.Where(z => z.InitializationStatus.StatusCode != MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.StatusCode.NoConnection
				&& z.InitializationStatus.StatusCode != MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.StatusCode.Unlicensed)
			.Select(z => new Claim(Auth.ClaimTypes.AuthorizedIntegration, z.Id))
			.ToArray();
        
		if (claims is null || claims.Length == 0)
        {
            return Task.FromResult(new AuthenticationState(new ClaimsPrincipal()));
        }

        // The non-empty authentication type is what makes the identity count as authenticated.
        return Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "license"))));
    }

    public void Dispose()
    {
        // Drops both subscriptions so no callbacks reach a disposed provider.
        _actionSubscriber.UnsubscribeFromAllActions(this);
    }
}
