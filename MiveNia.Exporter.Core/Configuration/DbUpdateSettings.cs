/*
 * Database update settings. Timeout is in seconds, defaults to 900, and becomes the migration
 * command timeout.
 */
namespace MiveNia.Exporter.Core.Configuration;

public class DbUpdateSettings
{
    public int Timeout { get; set; } = 900;
}
