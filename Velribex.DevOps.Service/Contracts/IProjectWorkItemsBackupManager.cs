using System;
using System.Threading.Tasks;
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Service.Contracts
{
    /// <summary>
    /// Tracks work item backups within a project backup.
    /// </summary>
    public interface IProjectWorkItemsBackupManager : IDisposable
    {
        /// <summary>
        /// Looks up a work item backup by its Id.
        /// </summary>
        Task<BackupWorkItem> FindAsync(int id);

        /// <summary>
        /// Start a project work item backup.
        /// </summary>
        /// <returns>Backup Id.</returns>
        Task<int> StartBackupAsync(IAgileWorkItem workItem, int projectBackupId, string fileName, string jsonValue);

        /// <summary>
        /// Complete a project work item backup.
        /// </summary>
        /// <param name="workItemBackupId">Backup Id.</param>
        Task CompleteBackupAsync(int workItemBackupId);

        /// <summary>
        /// Ends a work item backup with the given status and reason.
        /// </summary>
        Task FailBackupAsync(int workItemBackupId, BackupStatus status, string reason);


        /// <summary>
        /// Update the statistics of a project work item backup.
        /// </summary>
        /// <param name="workItemBackupId">Backup Id.</param>
        Task UpdateStatisticsAsync(int workItemBackupId);
    }
}
