/*
 * Exposes the current UTC and local clock time through IDateTimeOffsetProvider.
 */
namespace MiveNia.Exporter.Core.Utilities;

public class DateTimeOffsetProvider : IDateTimeOffsetProvider
{
    public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
    
    public DateTimeOffset Now => DateTimeOffset.Now;
}
