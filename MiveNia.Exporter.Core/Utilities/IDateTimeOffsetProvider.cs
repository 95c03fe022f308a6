/*
 * Supplies the current UTC and local time through an interface that can be substituted.
 */
using System;

namespace MiveNia.Exporter.Core.Utilities;

public interface IDateTimeOffsetProvider
{
    DateTimeOffset UtcNow { get; }
    
    DateTimeOffset Now { get; }
}
