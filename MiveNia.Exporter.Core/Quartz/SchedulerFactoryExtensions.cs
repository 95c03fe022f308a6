/*
 * Returns the first scheduler the factory has created, or null when there is none; with several,
 * the factory's own ordering decides which comes first.
 */
using Quartz;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Quartz
{
    public static class SchedulerFactoryExtensions
    {
        public static async Task<IScheduler?> GetFirstSchedulerAsync(this ISchedulerFactory schedulerFactory, CancellationToken cancellationToken = default)
        {
            var schedulers = await schedulerFactory.GetAllSchedulers(cancellationToken).ConfigureAwait(false);
            return schedulers.FirstOrDefault();
        }
    }
}
