using System;
using System.Threading.Tasks;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Service.Contracts
{
    /// <summary>
    /// Tracks branch backups within a repository backup.
    /// </summary>
    public interface IRepoBranchBackupManager : IDisposable
    {
        /// <summary>
        /// Looks up a branch backup by its Id.
        /// </summary>
        Task<BackupRepoBranch> FindAsync(int id);

        /// <summary>
        /// Start a project branch backup.
        /// </summary>
        /// <returns>Project branch backup Id.</returns>
        Task<int> StartBackupAsync(Branch branch, int repoBackupId);

        /// <summary>
        /// Complete a project branch backup.
        /// </summary>
        /// <param name="branchBackupId">project branch backup Id.</param>
        Task CompleteBackupAsync(int branchBackupId);

        /// <summary>
        /// Ends a branch backup with the given status and reason.
        /// </summary>
        Task FailBackupAsync(int branchBackupId, BackupStatus status, string reason);


        /// <summary>
        /// Update the statistics of a project branch backup.
        /// </summary>
        /// <param name="branchBackupId"></param>

        Task UpdateStatisticsAsync(int branchBackupId);
    }
}
