using System.Threading.Tasks;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Service.Contracts
{
    /// <summary>
    /// Tracks organisation level backups by their database Id.
    /// </summary>
    public interface IBackupManager
    {
        /// <summary>
        /// Returns the backup entry for the given Id.
        /// </summary>
        Task<BackupEntry> FindAsync(int backupId);

        /// <summary>
        /// Start an organisation backup.
        /// </summary>
        /// <param name="organisation">Organisation.</param>
        /// <returns>Organisation backup Id.</returns>
        Task<int> StartBackupAsync(Organisation organisation);

        /// <summary>
        /// Complete an organisation backup.
        /// </summary>
        /// <param name="backupId">Organisation backup Id.</param>
        Task CompleteBackupAsync(int backupId);

        /// <summary>
        /// Ends an organisation backup with the given status and a reason describing the failure.
        /// </summary>
        Task FailBackupAsync(int backupId, BackupStatus status, string reason);

        /// <summary>
        /// Update the statistics of an organisation backup.
        /// </summary>
        /// <param name="backupId">Organisation backup Id.</param>
        Task UpdateStatisticsAsync(int backupId);
    }

}
