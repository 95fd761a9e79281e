using System;
using System.Threading.Tasks;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Service.Contracts
{
    /// <summary>
    /// Tracks project backups within an organisation backup.
    /// </summary>
    public interface IProjectBackupManager : IDisposable
    {
        /// <summary>
        /// Looks up a project backup by its Id.
        /// </summary>
        Task<BackupProject> FindAsync(int id);

        /// <summary>
        /// Start a project backup.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="backupEntryId"></param>
        /// <param name="projectFolder"></param>
        /// <returns>Project backup Id.</returns>
        Task<int> StartBackupAsync(Project project, int backupEntryId, string projectFolder);

        /// <summary>
        /// Complete an project backup.
        /// </summary>
        /// <param name="projectBackupId">project backup Id.</param>
        Task CompleteBackupAsync(int projectBackupId);

        /// <summary>
        /// Ends a project backup with the given status and reason.
        /// </summary>
        Task FailBackupAsync(int projectBackupId, BackupStatus status, string reason);


        /// <summary>
        /// Update the statistics of a project backup.
        /// </summary>
        /// <param name="projectBackupId"></param>

        Task UpdateStatisticsAsync(int projectBackupId);
    }
}
