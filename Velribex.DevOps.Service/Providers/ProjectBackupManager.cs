/*
 * Keeps the database record of one project's part of a backup run, tied to a parent backup entry.
 * A caller starts the record with StartBackupAsync and keeps the returned Id. Child rows for
 * repositories, feeds and work items are then written, UpdateStatisticsAsync rolls their counts
 * up, and CompleteBackupAsync or FailBackupAsync finishes the record. Each of those later calls
 * loads the row again through FindAsync, which throws when the Id is unknown, and all reads and
 * writes go through the context held by the injected factory.
 */
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Service.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Service.Providers;

public class ProjectBackupManager : IProjectBackupManager, IDisposable
{
    private readonly IBackupManager _backupManager;
    private readonly IDataContextFactory _dataContext;

    public ProjectBackupManager(IDataContextFactory datacontext, IBackupManager backupManager)
    {
        _backupManager = backupManager;
        _dataContext = datacontext;
    }

    /// <summary>
    /// Completes the backup.
    /// </summary>
    /// <param name="projectBackupId">The ID of the project backup.</param>
    public async Task CompleteBackupAsync(int projectBackupId)
    {
        var projectBackupEntry = await FindAsync(projectBackupId);
        projectBackupEntry.Status = BackupStatus.Completed;
        projectBackupEntry.EndTime = DateTime.Now;
        // Duration is the gap between the stored start and now; a row started at 10:00:00 and
        // completed at 10:02:30 gets 2 minutes 30 seconds.
        projectBackupEntry.Duration = projectBackupEntry.EndTime - projectBackupEntry.StartTime;
        _dataContext.Context.ProjectBackups.Update(projectBackupEntry);
        await _dataContext.Context.SaveChangesAsync();

    }
    /// <summary>
    /// Fails the backup
    /// </summary>
    public async Task FailBackupAsync(int projectBackupId, BackupStatus status, string reason)
    {
        var projectBackupEntry = await FindAsync(projectBackupId);
        projectBackupEntry.Status = status;
        projectBackupEntry.EndTime = DateTime.Now;
        projectBackupEntry.Duration = projectBackupEntry.EndTime - projectBackupEntry.StartTime;
        // Unlike completion, the final status comes from the caller, and the reason is stored
        // alongside it.
        projectBackupEntry.Reason = reason;
        _dataContext.Context.ProjectBackups.Update(projectBackupEntry);
        await _dataContext.Context.SaveChangesAsync();
    }

    /// <summary>
    /// Finds a backup.
    /// </summary>
    /// <param name="id">The ID of the backup.</param>
    /// <exception cref="Exception">Thrown when the backup not found.</exception>
    public async Task<BackupProject> FindAsync(int id)
    {
        var entry = await _dataContext.Context.ProjectBackups
                    .FirstOrDefaultAsync(x => x.Id.Equals(id));
        if (entry == null)
        {
            throw new Exception($"Project backup not found: {id}");
        }
        return entry;
    }

    /// <summary>
    /// Starts a backup.
    /// </summary>
    /// <param name="project">The project to backup.</param>
    /// <param name="backupEntryId">The ID of the backup entry.</param>
    public async Task<int> StartBackupAsync(Project project, int backupEntryId, string projectFolder)
    {
        // Looks up the parent first, so a missing backup entry throws before any project row is
        // added.
        var backupEntry = await _backupManager.FindAsync(backupEntryId);
        var backup = new BackupProject
        {
            BackupId = backupEntry.Id,
            Name = project.Name,
            Description = project.Description,
            RemoteId = project.RemoteId,
            ProjectLocation = projectFolder,
            Status = BackupStatus.InProgress,
            StartTime = DateTime.Now,
        };

        _dataContext.Context.ProjectBackups.Add(backup);

        try
        {
            await _dataContext.Context.SaveChangesAsync();
        }
        catch (Exception)
        {
            // A failed save leaves the new entity tracked as Added; removing it drops it from the
            // context so a later SaveChangesAsync on the same context does not try to insert it
            // again.
            _dataContext.Context.ProjectBackups.Remove(backup);
            throw;
        }
        return backup.Id;
    }

    /// <summary>
    /// Update backup stats.
    /// </summary>
    /// <param name="projectBackupId">The project backup id.</param>
    public async Task UpdateStatisticsAsync(int projectBackupId)
    {
        // Feeds, Repositories and WorkItems are written through other contexts, so they are
        // loaded here.
        var entry = await _dataContext.Context.ProjectBackups
                       .Include(x => x.Feeds).Include(x => x.Repositories).Include(x => x.WorkItems)
                       .FirstOrDefaultAsync(x => x.Id.Equals(projectBackupId));
        if (entry == null)
        {
            throw new Exception($"Project backup not found: {projectBackupId}");
        }

        int artifactCount = 0, branchCount = 0;
        foreach (var repo in entry.Repositories)
        {
            // Branch totals come from each repository row's own BranchCount, so repository
            // statistics need updating before this runs; repositories with 3 and 5 branches give
            // 8.
            branchCount += repo.BranchCount;
        }
        foreach (var feed in entry.Feeds)
        {
            artifactCount += feed.ArtifactCount;
        }
        // Work items and repositories are counted by rows, while artifacts are summed from each
        // feed's ArtifactCount.
        entry.WorkItemCount = entry.WorkItems.Count;
        entry.ArtifactCount = artifactCount;
        entry.RepoCount = entry.Repositories.Count;
        entry.BranchCount = branchCount;
        _dataContext.Context.ProjectBackups.Update(entry);
        await _dataContext.Context.SaveChangesAsync();
    }

    public void Dispose()
    {
    }
}
