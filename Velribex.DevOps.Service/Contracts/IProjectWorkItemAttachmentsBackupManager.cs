using System;
using System.Threading.Tasks;
using Velribex.DevOps.Core.Models.WorkItems;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Service.Contracts
{
    /// <summary>
    /// Tracks work item attachment backups within a work item backup.
    /// </summary>
    public interface IProjectWorkItemAttachmentsBackupManager : IDisposable
    {
        /// <summary>
        /// Looks up an attachment backup by its Id.
        /// </summary>
        Task<BackupWorkItemAttachment> FindAsync(int id);

        /// <summary>
        /// Start a work item attachment backup.
        /// </summary>
        /// <returns>Work item attachment backup Id.</returns>
        Task<int> StartBackupAsync(AgileItemAttachment attachment, int workItemBackupId);

        /// <summary>
        /// Complete a work item attachment backup.
        /// </summary>
        /// <param name="attachmentBackupId">Work item attachment backup Id.</param>
        Task CompleteBackupAsync(int attachmentBackupId);

        /// <summary>
        /// Ends an attachment backup with the given status and reason.
        /// </summary>
        Task FailBackupAsync(int attachmentBackupId, BackupStatus status, string reason);


        /// <summary>
        /// Update the statistics of a work item attachment backup.
        /// </summary>
        /// <param name="attachmentBackupId"></param>

        Task UpdateStatisticsAsync(int attachmentBackupId);
    }
}
