using System;
using System.Threading.Tasks;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Service.Contracts
{
    /// <summary>
    /// Tracks repository backups within a project backup.
    /// </summary>
    public interface IProjectRepositoryBackupManager : IDisposable
    {
        /// <summary>
        /// Looks up a repository backup by its Id.
        /// </summary>
        Task<BackupRepo> FindAsync(int id);

        /// <summary>
        /// Start a project repo backup.
        /// </summary>
        /// <returns>Project repo backup Id.</returns>
        Task<int> StartBackupAsync(Repository repo, int projectBackupId, StorageMode storageMode);

        /// <summary>
        /// Complete a project repo backup.
        /// </summary>
        /// <param name="repoBackupId">project repo backup Id.</param>
        Task CompleteBackupAsync(int repoBackupId);

        /// <summary>
        /// Update repo backup with a message.
        /// </summary>
        /// <param name="repoBackupId"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        Task UpdateBackupAsync(int repoBackupId, string reason);

        /// <summary>
        /// Ends a repository backup with the given status and reason.
        /// </summary>
        Task FailBackupAsync(int repoBackupId, BackupStatus status, string reason);


        /// <summary>
        /// Update the statistics of a project repo backup.
        /// </summary>
        /// <param name="repoBackupId"></param>

        Task UpdateStatisticsAsync(int repoBackupId);
    }
}
