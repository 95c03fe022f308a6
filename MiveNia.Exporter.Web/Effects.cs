/*
 * Reacts to each dispatched FailureAction by showing its message in an error snackbar and writing
 * an error log entry.
 */
using Microsoft.Extensions.Logging;
using MudBlazor;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Web;

public class Effects
{
    private readonly ISnackbar _snackbar;
    private readonly ILogger<Effects> _logger;

    public Effects(
        ISnackbar snackbar,
        ILogger<Effects> logger)
    {
        _snackbar = snackbar;
        _logger = logger;
    }

    [EffectMethod]
    public async Task ShowErrorSnack(
        FailureAction failureAction, IDispatcher dispatcher)
    {
        await Task.CompletedTask.ConfigureAwait(false);

        _snackbar.Add(failureAction.Message, Severity.Error);
        // Logs the full exception text when an exception is attached, and otherwise falls back to
        // the plain message.
        _logger.LogError(failureAction.Exception?.ToString() is { } exceptionText ? exceptionText : failureAction.Message);
    }
}
