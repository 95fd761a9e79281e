/*
 * Keeps one database row for each feed artifact backup through its lifecycle. StartBackupAsync
 * checks that the parent feed backup exists, inserts an InProgress row and returns its generated
 * id. CompleteBackupAsync or a FailBackupAsync overload later loads that row by id, stamps the end
 * time and duration, and saves it. Every call goes through the one context held by the injected
 * factory, so the row loaded by FindAsync is the tracked instance that Update then saves.
 * UpdateStatisticsAsync computes nothing.
 */
using System;
using System.Threading.Tasks;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Service.Contracts;
using Microsoft.EntityFrameworkCore;
using WR.AzureDevOps.Services.Client.Models;

namespace Velribex.DevOps.Service.Providers.BackupProviders
{
    public class FeedArtifactBackupManager : IFeedArtifactBackupManager
    {
        private readonly IDataContextFactory _dataContext;


        public FeedArtifactBackupManager(IDataContextFactory datacontext)
        {
            _dataContext = datacontext;
        }
        public async Task CompleteBackupAsync(int id)
        {
            var entry = await FindAsync(id);
            entry.Status = BackupStatus.Completed;
            entry.EndTime = DateTime.Now;
            // Duration is measured from the stored StartTime; for example, a start at 10:00:00 and
            // an end at 10:02:30 give 00:02:30.
            entry.Duration = entry.EndTime - entry.StartTime;
            _dataContext.Context.FeedArtifactBackups.Update(entry);
            await _dataContext.Context.SaveChangesAsync();
        }

         public void Dispose()
        {
            //nocode
        }

        public Task FailBackupAsync(int id, Exception exception)
        {
          // The reason text combines a timestamp with the exception's ToFullErrorString output,
          // and the status is fixed to Failed.
          return  FailBackupAsync(id, BackupStatus.Failed, $"Artifact backup failed - {DateTime.Now} \n\n {exception.ToFullErrorString()}");
        }

        public async Task FailBackupAsync(int id, BackupStatus status, string reason)
        {
            var entry = await FindAsync(id);
            entry.Status = status;
            entry.EndTime = DateTime.Now;
            entry.Duration = entry.EndTime - entry.StartTime;
            entry.Reason = reason;
            _dataContext.Context.FeedArtifactBackups.Update(entry);
            await _dataContext.Context.SaveChangesAsync();
        }

        public async Task<BackupFeedArtifact> FindAsync(int id)
        {
            // This method throws instead of returning null, so callers can use the result without
            // a null check.
            var entry = await _dataContext.Context.FeedArtifactBackups.FirstOrDefaultAsync(x => x.Id.Equals(id));
            if (entry == null)
            {
                throw new Exception($"Feed artifact backup not found: {id}");
            }

            return entry;
        }

        public async Task<int> StartBackupAsync(PackageVersion packageVersion, Package package, string fileName, int feedBackupId)
        {
            // AsNoTracking fits because the feed backup is only checked for existence, so it is
            // never attached to the shared context.
            var feedBackup = await _dataContext.Context.FeedBackups.AsNoTracking().FirstOrDefaultAsync(x=>x.Id.Equals(feedBackupId));

            if (feedBackup == null)
            {
                throw new Exception($"Feed backup with Id: {feedBackupId} not found");
            }
            // FeedId is set to the feed backup's row id, not to any remote feed identifier.
            var entry = new BackupFeedArtifact
            {

                FeedId = feedBackupId,               
                FileName = fileName,
                Status = BackupStatus.InProgress,
                StartTime = DateTime.Now,
                Version= packageVersion.Version,
                PackageName= package.Name
            };

            _dataContext.Context.FeedArtifactBackups.Add(entry);
            try
            {
                await _dataContext.Context.SaveChangesAsync();
            }
            catch (Exception)
            {
                // Removing the still-Added entry detaches it, so later SaveChangesAsync calls on
                // the shared context do not try the failed insert again.
                _dataContext.Context.FeedArtifactBackups.Remove(entry);
                throw;
            }

            // Id holds the database-generated key only after the save above has succeeded.
            return entry.Id;

        }



        public Task UpdateStatisticsAsync(int id)
        {
            // No statistics are computed; the returned task completes after about 10 milliseconds.
            return Task.Delay(10);
        }
    }
}
