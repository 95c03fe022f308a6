/*
 * Projects an ASP.NET Core health report into an anonymous object, with one component per check
 * keyed by its name, and writes it to the response as indented JSON.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using System.Text.Json;
using System.Text.Json.Serialization;
using MiveNia.Exporter.Core.Json;

namespace MiveNia.Exporter.Core.Utilities;

public static class HealthCheckResponseWriter
{
    /// <summary>
    /// Writes the health report as indented JSON with one entry per registered check.
    /// </summary>
    public static async Task Write(HttpContext ctx, HealthReport healthReport)
    {
        var report = new
        {
            healthReport.Status,
            healthReport.TotalDuration,
            Components = healthReport.Entries.ToDictionary(z => z.Key, z =>
            {
                // Only the exception's message is written, so stack traces stay out of the
                // response; a check without an exception yields null.
                return new
                {
                    z.Value.Status,
                    z.Value.Duration,
                    Description = z.Value.Description,
                    z.Value.Data,
                    Exception = z.Value.Exception?.Message
                };
            })
        };

        // Enums are serialized as their names rather than numbers, and TimeSpan durations go
        // through JsonTimeSpanConverter.
        await ctx.Response.WriteAsJsonAsync(report, new JsonSerializerOptions()
        {
            WriteIndented = true,
            Converters =
            {
                new JsonStringEnumConverter(),
                new JsonTimeSpanConverter()
            }
        }).ConfigureAwait(false);
    }
}
