using Fluxor;
using Fluxor.Blazor.Web.Components;
using Microsoft.AspNetCore.Components;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MiveNia.Exporter.Web.Core.Features.Jobs.Models;
using MiveNia.Exporter.Web.Core.Features.Jobs.Store;

namespace MiveNia.Exporter.Web.Core.Features.Jobs.Components;

/// <summary>
/// Lists the jobs of one integration with pause and resume per job; reloads when the company
/// changes.
/// </summary>
public partial class JobGrid : FluxorComponent
{
    [Parameter]
    public string IntegrationId { get; set; } = string.Empty;

    [Inject]
    private IState<JobState> JobState { get; set; }

    [Inject]
    private IDispatcher Dispatcher { get; set; }

    [Inject]
    private IActionSubscriber ActionSubscriber { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        ActionSubscriber.SubscribeToAction<SelectCompanyAction>(this, action => LoadJobs());

        LoadJobs();
    }

    private void LoadJobs() => Dispatcher.Dispatch(new ListJobsAction(IntegrationId));

    private void Pause(Job job) => Dispatcher.Dispatch(new PauseJobAction(IntegrationId, job.Name, job.Group));

    private void Resume(Job job) => Dispatcher.Dispatch(new ResumeJobAction(IntegrationId, job.Name, job.Group));

    /// <summary>
    /// The server sends the minimum date for a trigger that has no such time.
    /// </summary>
    private static string FormatTime(DateTimeOffset? time) =>
        time is null || time.Value == DateTimeOffset.MinValue ? "-" : time.Value.ToLocalTime().ToString("g");
}
