/*
 * Exposes a Polly async policy for retrying transient SQL Server failures.
 */
using Polly;

namespace MiveNia.Exporter.Core.Sql;

public interface ISqlServerPolicies
{
    AsyncPolicy RetryTransient { get; }
}
