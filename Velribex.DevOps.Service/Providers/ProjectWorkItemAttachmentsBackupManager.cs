/*
 * Keeps the database record for backing up one work item attachment. StartBackupAsync reads the
 * parent work item backup straight from the context and throws when it is absent. It then stores
 * the attachment's remote id, type and file name and returns the new Id. CompleteBackupAsync and
 * FailBackupAsync later load the row through FindAsync, which throws on an unknown Id, and close
 * it with an end time and duration.
 */
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Service.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Service.Providers;

class ProjectWorkItemAttachmentsBackupManager : IProjectWorkItemAttachmentsBackupManager, IDisposable
{
    private readonly IDataContextFactory _dataContext;

    public ProjectWorkItemAttachmentsBackupManager(IDataContextFactory datacontext)
    {
        _dataContext = datacontext;
    }

    /// <summary>
    /// Completes the backup.
    /// </summary>
    /// <param name="attachmentBackupId">The ID of the attachment backup.</param>
    public async Task CompleteBackupAsync(int attachmentBackupId)
    {
        var itemBackupEntry = await FindAsync(attachmentBackupId);
        itemBackupEntry.Status = BackupStatus.Completed;
        itemBackupEntry.EndTime = DateTime.Now;
        // An attachment started at 12:00:10 and completed at 12:00:12 records a two-second
        // duration.
        itemBackupEntry.Duration = itemBackupEntry.EndTime - itemBackupEntry.StartTime;
        _dataContext.Context.WorkItemAttachmentBackups.Update(itemBackupEntry);
        await _dataContext.Context.SaveChangesAsync();

    }
    /// <summary>
    /// Fails the backup
    /// </summary>
    public async Task FailBackupAsync(int attachmentBackupId, BackupStatus status, string reason)
    {
        var itemBackupEntry = await FindAsync(attachmentBackupId);
        // The failing status is chosen by the caller and stored with the reason.
        itemBackupEntry.Status = status;
        itemBackupEntry.EndTime = DateTime.Now;
        itemBackupEntry.Duration = itemBackupEntry.EndTime - itemBackupEntry.StartTime;
        itemBackupEntry.Reason = reason;
        _dataContext.Context.WorkItemAttachmentBackups.Update(itemBackupEntry);
        await _dataContext.Context.SaveChangesAsync();
    }

    /// <summary>
    /// Finds a backup.
    /// </summary>
    /// <param name="id">The ID of the attachment backup.</param>
    /// <exception cref="Exception">Thrown when the backup not found.</exception>
    public async Task<BackupWorkItemAttachment> FindAsync(int id)
    {
        var entry = await _dataContext.Context.WorkItemAttachmentBackups.FirstOrDefaultAsync(x => x.Id.Equals(id));
        if (entry == null)
        {
            throw new Exception($"Project work item attachment backup not found: {id}");
        }
        return entry;
    }

    /// <summary>
    /// Starts a backup.
    /// </summary>
    /// <param name="workItemBackupId">The ID of the work item backup.</param>
    public async Task<int> StartBackupAsync(Core.Models.WorkItems.AgileItemAttachment attachment, int workItemBackupId)
    {
        // The parent is looked up here in the context rather than through another manager, so an
        // unknown work item backup Id throws before anything is added.
        var itemBackupEntry = await _dataContext.Context.WorkItemBackups.FirstOrDefaultAsync(x => x.Id.Equals(workItemBackupId));
        if (itemBackupEntry == null)
        {
            throw new Exception($"Wor Item backup with id: {workItemBackupId} was not found");
        }
        var itemAttachment = new BackupWorkItemAttachment
        {
            WorkItemId = itemBackupEntry.Id,
            RemoteId = attachment.RemoteId,
            Type = attachment.Type,
            FileName = attachment.FileName,
            Status = BackupStatus.InProgress,
            StartTime = DateTime.Now
        };

        _dataContext.Context.WorkItemAttachmentBackups.Add(itemAttachment);

        try
        {
            await _dataContext.Context.SaveChangesAsync();
        }
        catch (Exception)
        {
            // Removing the Added entity after a failed save keeps it from being inserted by a
            // later save on this context.
            _dataContext.Context.WorkItemAttachmentBackups.Remove(itemAttachment);
            throw;
        }
        return itemAttachment.Id;
    }
    /// <summary>
    /// Update backup stats.
    /// </summary>
    /// <param name="attachmentBackupId">The attachment backup id.</param>
    public async Task UpdateStatisticsAsync(int attachmentBackupId)
    {
        await Task.Delay(10);
    }

    public void Dispose()
    {
    }
}
