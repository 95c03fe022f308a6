using MiveNia.Exporter.Web.Core.Features.Jobs.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Web.Core.Features.Jobs.Store;

public record ListJobsAction(string IntegrationId);

public record ListJobsSuccessAction : ListSuccessAction<Job>;

public record ListJobsFailureAction : FailureAction;

/// <summary>
/// Pauses one job; the list of the integration is loaded again afterwards.
/// </summary>
public record PauseJobAction(string IntegrationId, string Name, string Group);

public record PauseJobFailureAction : FailureAction;

/// <summary>
/// Resumes one job; the list of the integration is loaded again afterwards.
/// </summary>
public record ResumeJobAction(string IntegrationId, string Name, string Group);

public record ResumeJobFailureAction : FailureAction;
