using System;
using System.Threading.Tasks;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Service.Contracts
{
    /// <summary>
    /// Start overloads differ only by whether the feed belongs to a project.
    /// </summary>
    public interface IFeedBackupManager : IDisposable
    {
        /// <summary>
        /// The implementation throws when no feed backup has this Id.
        /// </summary>
        Task<BackupFeed> FindAsync(int id);

        /// <summary>
        /// Start an organisation feed backup.
        /// </summary>
        /// <returns>Feed backup Id.</returns>
        Task<int> StartBackupAsync(ArtifactFeed feed, int backupEntryId);

        /// <summary>
        /// Start a project feed backup.
        /// </summary>
        /// <returns>Feed backup Id.</returns>
        Task<int> StartBackupAsync(ArtifactFeed feed, int backupEntryId, int projectBackupId);

        /// <summary>
        /// Complete an project feed backup.
        /// </summary>
        /// <param name="feedBackupId">Feed backup Id.</param>
        Task CompleteBackupAsync(int feedBackupId);

        /// <summary>
        /// Ends a feed backup with the given status and reason.
        /// </summary>
        Task FailBackupAsync(int feedBackupId, BackupStatus status, string reason);

        /// <summary>
        /// Update the statistics of a feed backup.
        /// </summary>
        /// <param name="feedBackupId">Feed backup Id.</param>
        Task UpdateStatisticsAsync(int feedBackupId);
    }
}
