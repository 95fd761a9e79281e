/*
 * Records artifact feed backups as BackupFeed rows under an organisation backup entry, and
 * optionally under a project backup as well. Both StartBackupAsync overloads first load their
 * parent entries through the injected managers. They then insert an InProgress row that copies the
 * feed's name, URL, type, description and remote id, and return the generated id.
 * CompleteBackupAsync and FailBackupAsync load that row through FindAsync and stamp the end time
 * and duration. UpdateStatisticsAsync recounts the row's artifacts. All reads and writes share the
 * context from the injected factory.
 */
using System;
using System.Threading.Tasks;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Service.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Service.Providers.BackupProviders
{
    internal class FeedBackupManager : IFeedBackupManager
    {
        /// <summary>
        /// These parent managers are used only to look up the organisation and project backup
        /// entries that a new feed backup is linked to.
        /// </summary>
        private readonly IProjectBackupManager _projectBackupManager;
        private readonly IDataContextFactory _dataContext;
        private readonly IBackupManager _backupManager;


        public FeedBackupManager(IDataContextFactory datacontext, IProjectBackupManager projectBackupManager, IBackupManager backupManager)
        {
            _projectBackupManager = projectBackupManager;
            _dataContext = datacontext;
            _backupManager = backupManager;
        }

        public async Task CompleteBackupAsync(int feedBackupId)
        {
            var entry = await FindAsync(feedBackupId);
            entry.Status = BackupStatus.Completed;
            entry.EndTime = DateTime.Now;
            // Duration is measured from the stored StartTime; for example, 09:00:00 to 09:05:00
            // gives 00:05:00.
            entry.Duration = entry.EndTime - entry.StartTime;
            _dataContext.Context.FeedBackups.Update(entry);
            await _dataContext.Context.SaveChangesAsync();
        }



        /// <summary>
        /// The caller chooses the status, so this method can record outcomes other than Failed; the
        /// reason text is stored exactly as given.
        /// </summary>
        public async Task FailBackupAsync(int feedBackupId, BackupStatus status, string reason)
        {
            var entry = await FindAsync(feedBackupId);
            entry.Status = status;
            entry.EndTime = DateTime.Now;
            entry.Duration = entry.EndTime - entry.StartTime;
            entry.Reason = reason;
            _dataContext.Context.FeedBackups.Update(entry);
            await _dataContext.Context.SaveChangesAsync();
        }

        public async Task<BackupFeed> FindAsync(int id)
        {
            // This method throws on a missing id instead of returning null, so Complete and Fail
            // can set fields on the result directly.
            var entry = await _dataContext.Context.FeedBackups.FirstOrDefaultAsync(x => x.Id.Equals(id));
            if (entry == null)
            {
                throw new Exception($"Feed backup not found: {id}");
            }

            return entry;
        }


        public async Task<int> StartBackupAsync(ArtifactFeed feed,  int backupEntryId)
        {

            // The entry is loaded so that BackupId is taken from an existing row; when the row is
            // found, its Id equals backupEntryId.
            var backupEntry = await _backupManager.FindAsync(backupEntryId);
            

            var entry = new BackupFeed
            {
                BackupId= backupEntry.Id,              
                Name = feed.Name,
                RemoteUrl = feed.Url,
                FeedType = feed.FeedType,
                Description=feed.Description,
                RemoteId= feed.RemoteID,
                Status = BackupStatus.InProgress,
                StartTime = DateTime.Now
            };

            _dataContext.Context.FeedBackups.Add(entry);
            try
            {
                await _dataContext.Context.SaveChangesAsync();
            }
            catch (Exception)
            {
                // Removing the Added entry detaches it, so later saves on the shared context do
                // not try the failed insert again.
                _dataContext.Context.FeedBackups.Remove(entry);
                throw;
            }

            return entry.Id;

        }

        public async Task<int> StartBackupAsync(ArtifactFeed feed, int backupEntryId, int projectBackupId)
        {

            var backupEntry = await _backupManager.FindAsync(backupEntryId);
            // Both parents are loaded before the insert, and this overload sets ProjectId in
            // addition to BackupId, which the organisation overload leaves unset.
            var projectBackupEntry = await _projectBackupManager.FindAsync(projectBackupId);

            var entry = new BackupFeed
            {
                BackupId=backupEntry.Id,
                ProjectId = projectBackupEntry.Id,
                Name = feed.Name,
                RemoteUrl = feed.Url,
                FeedType = feed.FeedType,
                Description=feed.Description,
                RemoteId = feed.RemoteID,
                Status = BackupStatus.InProgress,
                StartTime = DateTime.Now
            };

            _dataContext.Context.FeedBackups.Add(entry);
            try
            {
                await _dataContext.Context.SaveChangesAsync();
            }
            catch (Exception)
            {
                // As in the organisation overload, the failed insert is detached from the shared
                // context.
                _dataContext.Context.FeedBackups.Remove(entry);
                throw;
            }

            return entry.Id;

        }

        public async Task UpdateStatisticsAsync(int feedBackupId)
        {
            // Include loads the Artifacts collection, so Count covers the linked artifact rows;
            // for example, three artifact backups under this feed give an ArtifactCount of 3.
            var entry = await _dataContext.Context.FeedBackups.Include(x => x.Artifacts).FirstOrDefaultAsync(x => x.Id.Equals(feedBackupId));
            if (entry == null)
            {
                // The lookup is repeated here instead of calling FindAsync because FindAsync does
                // not load Artifacts.
                throw new Exception($"Feed backup not found: {feedBackupId}");
            }

            entry.ArtifactCount = entry.Artifacts.Count;
            _dataContext.Context.FeedBackups.Update(entry);
            await _dataContext.Context.SaveChangesAsync();
        }

        /// <summary>
        /// Nothing is released here; the context is reached through the factory and is not disposed
        /// by this class.
        /// </summary>
        public void Dispose()
        {
            //nocode
        }
    }
}
