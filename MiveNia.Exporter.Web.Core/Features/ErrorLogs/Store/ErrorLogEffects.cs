/*
 * Declares no effects; the grid component fetches error logs itself.
 */
using Fluxor;
using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Clients;

namespace MiveNia.Exporter.Web.Core.Features.ErrorLogs.Store;
public class ErrorLogEffects
{
	public ErrorLogEffects()
	{
	}
}
