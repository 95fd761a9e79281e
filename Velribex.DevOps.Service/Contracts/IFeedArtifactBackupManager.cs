using System;
using System.Threading.Tasks;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using WR.AzureDevOps.Services.Client.Models;

namespace Velribex.DevOps.Service.Contracts
{
    /// <summary>
    /// One implementation is a feed artifact backup manager that looks up entries by Id and throws
    /// when none is found.
    /// </summary>
    public interface IFeedArtifactBackupManager : IDisposable
    {
        Task<BackupFeedArtifact> FindAsync(int id);

        /// <summary>
        /// Start a backupfeed artifact.
        /// </summary>
        /// <returns>Backup Id.</returns>
        Task<int> StartBackupAsync(PackageVersion packageVersion, Package package, string fileName, int feedBackupId);

        /// <summary>
        /// Complete a backup file.
        /// </summary>
        /// <param name="id">Backup Id.</param>
        Task CompleteBackupAsync(int id);

        /// <summary>
        /// Builds the failure reason from the exception and stores it with the Failed status.
        /// </summary>
        Task FailBackupAsync(int id, Exception exception);

        /// <summary>
        /// Stores any status together with a caller-supplied reason.
        /// </summary>
        Task FailBackupAsync(int id, BackupStatus status, string reason);

        /// <summary>
        /// Update the statistics of a feed artifact backup.
        /// </summary>
        /// <param name="id">Backup Id.</param>
        Task UpdateStatisticsAsync(int id);
    }
}
