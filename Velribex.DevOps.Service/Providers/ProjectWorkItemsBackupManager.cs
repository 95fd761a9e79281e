/*
 * Records the lifecycle of a single work item backup in the database through the context supplied
 * by IDataContextFactory. StartBackupAsync creates an InProgress row linked to an existing project
 * backup and returns its id. CompleteBackupAsync or FailBackupAsync later closes that row with an
 * end time and a duration. UpdateStatisticsAsync stores the attachment count. Every lookup by id
 * throws when the row is missing.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Core.Extensions;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Service.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Service.Providers
{
    internal class ProjectWorkItemsBackupManager : IProjectWorkItemsBackupManager
    {
        private readonly IDataContextFactory _dataContext;

        public ProjectWorkItemsBackupManager(IDataContextFactory datacontext)
        {
            _dataContext = datacontext;
        }

        /// <summary>
        /// Duration is EndTime minus StartTime, e.g. a start of 10:00:00 and a completion at
        /// 10:04:30 give 4 minutes 30 seconds; both are local clock values from DateTime.Now.
        /// </summary>
        public async Task CompleteBackupAsync(int workItemBackupId)
        {
            var workItem = await FindAsync(workItemBackupId);
            workItem.Status = BackupStatus.Completed;
            workItem.EndTime = DateTime.Now;
            workItem.Duration = (workItem.EndTime - workItem.StartTime);
            _dataContext.Context.WorkItemBackups.Update(workItem);
            await _dataContext.Context.SaveChangesAsync();
        }

        /// <summary>
        /// The caller chooses the final status, and the reason text is stored alongside it.
        /// </summary>
        public async Task FailBackupAsync(int workItemBackupId, BackupStatus status, string reason)
        {
            var workItem = await FindAsync(workItemBackupId);
            workItem.Status = status;
            workItem.EndTime = DateTime.Now;
            workItem.Duration = (workItem.EndTime - workItem.StartTime);
            workItem.Reason = reason;
            _dataContext.Context.WorkItemBackups.Update(workItem);
            await _dataContext.Context.SaveChangesAsync();
        }

        /// <summary>
        /// Throws instead of returning null, so callers get either a row or an exception.
        /// </summary>
        public async Task<BackupWorkItem> FindAsync(int id)
        {
            var workItem = await _dataContext
                .Context
                .WorkItemBackups
                .FirstOrDefaultAsync(x => x.Id.Equals(id));

            if (workItem is null)
            {
                throw new Exception($"Project work item backup not found: {id}");
            }

            return workItem;
        }

        /// <summary>
        /// The parent project backup must exist, otherwise nothing is added and an exception is
        /// thrown. The work item's fields are copied, and its Id is kept as RemoteId.
        /// </summary>
        public async Task<int> StartBackupAsync(IAgileWorkItem item, int projectBackupId, string fileName, string jsonValue)
        {
            var projBackup = await _dataContext.Context.ProjectBackups.FirstOrDefaultAsync(x => x.Id.Equals(projectBackupId));

            if (projBackup is null)
            {
                throw new Exception($"Project backup with id: {projectBackupId} not found");
            }

            var backup = new BackupWorkItem
            {
                ProjectId = projBackup.Id,
                Type = item.Type,
                Title = item.Title,
                Description = item.Description,
                Status = BackupStatus.InProgress,
                StartTime = DateTime.Now,
                FileName = fileName,
                JsonValue = jsonValue,
                State = item.State,
                Category = item.Category,
                Reason = item.Reason,
                RemoteId = item.Id
            };

            _dataContext.Context.WorkItemBackups.Add(backup);

            try
            {
                await _dataContext.Context.SaveChangesAsync();
            }
            catch (Exception)
            {
                // Removing an entity that was only added detaches it from the context, so a failed
                // insert is not retried by a later SaveChangesAsync on the same context.
                _dataContext.Context.WorkItemBackups.Remove(backup);
                throw;
            }

            // Read after the save so the stored key is returned.
            return backup.Id;
        }

        public async Task UpdateStatisticsAsync(int workItemBackupId)
        {
            var workItem = await _dataContext
                .Context
                .WorkItemBackups
                .Include(x => x.Attachments)
                .FirstOrDefaultAsync(x => x.Id.Equals(workItemBackupId));

            if (workItem is null)
            {
                throw new Exception($"Project work item backup not found: {workItemBackupId}");
            }

            // The attachments are written through other contexts and loaded by the query above.
            workItem.AttachmentsCount = workItem.Attachments.Count;

            _dataContext.Context.WorkItemBackups.Update(workItem);
            await _dataContext.Context.SaveChangesAsync();
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
