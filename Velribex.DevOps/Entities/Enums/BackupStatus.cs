/*
 * Backup progress states used by IBackupRecord and Organisation.BackupStatus.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum BackupStatus
    {
        Pending,
        InProgress,
        Completed,
        Failed,
        NeverBackedUp
    }
}
