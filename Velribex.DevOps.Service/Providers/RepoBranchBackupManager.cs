/*
 * Records the lifecycle of a repository branch backup row. StartBackupAsync creates an InProgress
 * entry under a repository backup located through IProjectRepositoryBackupManager and returns its
 * id. CompleteBackupAsync or FailBackupAsync later closes the row with an end time, a duration and
 * a status. Lookups by id throw when the row is missing.
 */
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Service.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Service.Providers
{
    public class RepoBranchBackupManager : IRepoBranchBackupManager
    {
        /// <summary>
        /// Used only to look up the parent repository backup when a branch backup starts.
        /// </summary>
        private readonly IProjectRepositoryBackupManager _repositoryBackupManager;
        private readonly IDataContextFactory _dataContext;
        public RepoBranchBackupManager(IDataContextFactory datacontext, IProjectRepositoryBackupManager repositoryBackupManager)
        {
            _repositoryBackupManager = repositoryBackupManager;
            _dataContext = datacontext;
        }

        public async Task CompleteBackupAsync(int branchBackupId)
        {
            // Duration is EndTime minus StartTime, e.g. a start of 09:00 and an end of 09:02 give
            // 2 minutes.
            var backup = await FindAsync(branchBackupId);
            backup.Status = BackupStatus.Completed;
            backup.EndTime = DateTime.Now;
            backup.Duration = (backup.EndTime - backup.StartTime);
            _dataContext.Context.RepoBranchBackups.Update(backup);
            await _dataContext.Context.SaveChangesAsync();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The caller picks the final status, and the reason text is saved with it.
        /// </summary>
        public async Task FailBackupAsync(int branchBackupId, BackupStatus status, string reason)
        {
            var backup = await FindAsync(branchBackupId);
            backup.Status = status;
            backup.EndTime = DateTime.Now;
            backup.Duration = (backup.EndTime - backup.StartTime);
            backup.Reason = reason;
            _dataContext.Context.RepoBranchBackups.Update(backup);
            await _dataContext.Context.SaveChangesAsync();
        }

        public async Task<BackupRepoBranch> FindAsync(int id)
        {
            var backup = await _dataContext
                .Context
                .RepoBranchBackups
                .FirstOrDefaultAsync(x => x.Id.Equals(id));

            if (backup is null)
            {
                throw new Exception($"Project repositoriy branch backup not found: {id}");
            }

            return backup;
        }

        /// <summary>
        /// Stores the branch's current commit id so the row records which commit was taken, linked
        /// through the repository backup's own id.
        /// </summary>
        public async Task<int> StartBackupAsync(Branch branch, int repoBackupId)
        {
            var repo = await _repositoryBackupManager.FindAsync(repoBackupId);

            var backup = new BackupRepoBranch
            {
                RepoId = repo.Id,
                Name = branch.Name,
                CommitId = branch.CurrentCommitId,
                Status = BackupStatus.InProgress,
                StartTime = DateTime.Now
            };

            _dataContext.Context.RepoBranchBackups.Add(backup);

            try
            {
                await _dataContext.Context.SaveChangesAsync();
            }
            catch (Exception)
            {
                // Detaches the unsaved entity, so a later SaveChangesAsync on the same context
                // does not try to insert it again.
                _dataContext.Context.RepoBranchBackups.Remove(backup);
                throw;
            }

            return backup.Id;
        }

        /// <summary>
        /// Only waits 10 milliseconds; no statistics are computed or saved for branch backups.
        /// </summary>
        public async Task UpdateStatisticsAsync(int branchBackupId)
        {
            await Task.Delay(10);
        }
    }
}
