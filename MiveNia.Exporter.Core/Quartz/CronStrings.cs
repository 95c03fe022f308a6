/*
 * Quartz cron expressions for monthly, every-minute and daily midnight schedules.
 */
namespace MiveNia.Exporter.Core.Quartz
{
    public static class CronStrings
    {
        public const string FirstDayOfEveryMonth = "0 0 0 1 1/1 ? *";
        public const string EveryMinute = "0 0/1 * 1/1 * ? *";
        public const string EveryDayMidnight = "0 0 0 1/1 * ? *";
    }
}
