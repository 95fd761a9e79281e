/*
 * How often backups repeat: hourly, daily, weekly or monthly.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum BackupScheduleType
    {
        Hourly,
        Daily,
        Weekly,
        Monthly
    }
}
