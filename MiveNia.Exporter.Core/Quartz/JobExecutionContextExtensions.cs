/*
 * Reads the "args" string from the merged job and trigger data map and deserializes it as JSON
 * into T.
 */
using Quartz;
using System.Text.Json;

namespace MiveNia.Exporter.Core.Quartz
{
    public static class JobExecutionContextExtensions
    {
        public static T? GetArgs<T>(this IJobExecutionContext context)
        {
            var json = context.MergedJobDataMap.GetString("args");
            return JsonSerializer.Deserialize<T>(json);
        }
    }
}
