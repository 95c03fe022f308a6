/*
 * Registers the five export jobs in one Quartz group. Customers with their addresses and vendors
 * with their addresses use the card schedule. Sales documents, purchase documents and GL
 * transactions use the transaction schedule. Each job and its trigger take the export name as
 * their identity, store it as "displayName" job data, start at once, and repeat as the given
 * schedule action sets.
 */
using System.Threading.Tasks;
using Quartz;
using MiveNia.Exporter.Bridge.Models;

namespace MiveNia.Exporter.Bridge.Quartz;

public static class SchedulerExtensions
{
	public static async Task ScheduleBridgeJobs(this IScheduler scheduler, string group,
		Action<SimpleScheduleBuilder> cardScheduleConfig, Action<SimpleScheduleBuilder> transactionScheduleConfig,
		CancellationToken cancellationToken = default)
	{
		// The order of the type arguments sets the export order: Customer runs before
		// CustomerAddress within the same job.
		await scheduler.ScheduleBridgeJob<Customer, CustomerAddress>("Customer Export", group, cardScheduleConfig,
				cancellationToken)
			.ConfigureAwait(false);
		await scheduler.ScheduleBridgeJob<Vendor, VendorAddress>("Vendor Export", group, cardScheduleConfig,
				cancellationToken)
			.ConfigureAwait(false);
		await scheduler.ScheduleBridgeJob<SalesDocument>("Sales Document Export", group, transactionScheduleConfig,
				cancellationToken)
			.ConfigureAwait(false);
		await scheduler.ScheduleBridgeJob<PurchaseDocument>("Purchase Document Export", group, transactionScheduleConfig,
				cancellationToken)
			.ConfigureAwait(false);
		await scheduler.ScheduleBridgeJob<GLTransaction>("GL Transaction Export", group, transactionScheduleConfig,
				cancellationToken)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// Quartz's ScheduleJob rejects a job key that already exists, so calling this twice with the
	/// same name and group fails.
	/// </summary>
	private static Task ScheduleBridgeJob<TEntity>(this IScheduler scheduler, string exportName, string group,
		Action<SimpleScheduleBuilder> scheduleConfig, CancellationToken cancellationToken = default)
	{
		return scheduler.ScheduleJob(
			JobBuilder.Create<BridgeExportJob<TEntity>>()
				.WithIdentity(exportName, group)
				.UsingJobData("displayName", exportName)
				.Build(),
			TriggerBuilder.Create()
				.WithIdentity(exportName, group)
				.WithSimpleSchedule(scheduleConfig)
				.StartNow()
				.Build(), cancellationToken);
	}

	/// <summary>
	/// Same as the single-entity version, but it builds the two-exporter job type.
	/// </summary>
	private static Task ScheduleBridgeJob<TEntity1, TEntity2>(this IScheduler scheduler, string exportName,
		string group, Action<SimpleScheduleBuilder> scheduleConfig, CancellationToken cancellationToken = default)
	{
		return scheduler.ScheduleJob(
			JobBuilder.Create<BridgeExportJob<TEntity1, TEntity2>>()
				.WithIdentity(exportName, group)
				.UsingJobData("displayName", exportName)
				.Build(),
			TriggerBuilder.Create()
				.WithIdentity(exportName, group)
				.WithSimpleSchedule(scheduleConfig)
				.StartNow()
				.Build(), cancellationToken);
	}
}
