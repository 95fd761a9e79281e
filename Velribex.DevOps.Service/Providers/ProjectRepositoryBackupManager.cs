/*
 * Keeps the database record of one repository's backup inside a project backup. StartBackupAsync
 * checks the parent project backup through the injected project manager, stores the repository's
 * name, type, remote id as text and the chosen storage mode, and returns the new row's Id. Later
 * calls use that Id to add a reason, recount branches or finish the row as completed or failed,
 * each loading it through FindAsync, which throws when the Id is unknown.
 */
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Service.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Service.Providers;

class ProjectRepositoryBackupManager : IProjectRepositoryBackupManager, IDisposable
{
    private readonly IProjectBackupManager _projectBackupManager;
    private readonly IDataContextFactory _dataContext;

    public ProjectRepositoryBackupManager(IDataContextFactory datacontext, IProjectBackupManager projectBackupManager)
    {
        _projectBackupManager = projectBackupManager;
        _dataContext = datacontext;
    }

    /// <summary>
    /// Completes the backup.
    /// </summary>
    /// <param name="repoBackupId">The ID of the repository backup.</param>
    public async Task CompleteBackupAsync(int repoBackupId)
    {
        var repoBackupEntry = await FindAsync(repoBackupId);
        repoBackupEntry.Status = BackupStatus.Completed;
        repoBackupEntry.EndTime = DateTime.Now;
        // Duration is end minus start, so a row started at 09:15 and completed at 09:20 records
        // five minutes.
        repoBackupEntry.Duration = repoBackupEntry.EndTime - repoBackupEntry.StartTime;
        _dataContext.Context.RepoBackups.Update(repoBackupEntry);
        await _dataContext.Context.SaveChangesAsync();

    }
    /// <summary>
    /// Fails the backup
    /// </summary>
    public async Task FailBackupAsync(int repoBackupId, BackupStatus status, string reason)
    {
        var repoBackupEntry = await FindAsync(repoBackupId);
        repoBackupEntry.Status = status;
        repoBackupEntry.EndTime = DateTime.Now;
        repoBackupEntry.Duration = repoBackupEntry.EndTime - repoBackupEntry.StartTime;
        repoBackupEntry.Reason = reason;
        _dataContext.Context.RepoBackups.Update(repoBackupEntry);
        await _dataContext.Context.SaveChangesAsync();
    }

    /// <summary>
    /// Finds a backup.
    /// </summary>
    /// <param name="id">The ID of the backup.</param>
    /// <exception cref="Exception">Thrown when the backup not found.</exception>
    public async Task<BackupRepo> FindAsync(int id)
    {
        var entry = await _dataContext.Context.RepoBackups.FirstOrDefaultAsync(x => x.Id.Equals(id));
        if (entry == null)
        {
            throw new Exception($"Project repositoriy backup not found: {id}");
        }
        return entry;
    }

    /// <summary>
    /// Records a reason without touching status or times, so the row keeps whatever state it had,
    /// for example in progress.
    /// </summary>
    public async Task UpdateBackupAsync(int repoBackupId, string reason)
    {
        var entry = await FindAsync(repoBackupId);
        entry.Reason = reason;
        _dataContext.Context.RepoBackups.Update(entry);
        await _dataContext.Context.SaveChangesAsync();
    }

    /// <summary>
    /// Starts a backup.
    /// </summary>
    /// <param name="repo">The repository to backup.</param>
    /// <param name="projectBackupId">The ID of the project backup.</param>
    public async Task<int> StartBackupAsync(Repository repo, int projectBackupId, StorageMode storageMode)
    {
        // Throws through the project manager when the parent is missing, before any repository row
        // is added.
        var projectBackupEntry = await _projectBackupManager.FindAsync(projectBackupId);
        var repoBackup = new BackupRepo
        {
            ProjectId = projectBackupEntry.Id,
            Name = repo.Name,
            Type = repo.Type,
            StorageMode = storageMode,
            RemoteId = repo.RemoteId.ToString(),
            Status = BackupStatus.InProgress,
            StartTime = DateTime.Now
        };

        _dataContext.Context.RepoBackups.Add(repoBackup);

        try
        {
            await _dataContext.Context.SaveChangesAsync();
        }
        catch (Exception)
        {
            // Drops the unsaved entity from the context after a failed save so it is not inserted
            // by a later save on the same context.
            _dataContext.Context.RepoBackups.Remove(repoBackup);
            throw;
        }
        return repoBackup.Id;
    }
    /// <summary>
    /// Update backup stats.
    /// </summary>
    /// <param name="repoBackupId">The repository backup id.</param>
    public async Task UpdateStatisticsAsync(int repoBackupId)
    {
        // Branches are loaded with the entry, so the count is that of the stored branches.
        var entry = await _dataContext.Context.RepoBackups.Include(x => x.Branches).FirstOrDefaultAsync(x => x.Id.Equals(repoBackupId));
        if (entry == null)
        {
            throw new Exception($"Project backup not found: {repoBackupId}");
        }
        // The stored BranchCount is what the project backup later sums, so this call comes before
        // the project's statistics update.
        entry.BranchCount = entry.Branches.Count;
        _dataContext.Context.RepoBackups.Update(entry);
        await _dataContext.Context.SaveChangesAsync();
    }

    public void Dispose()
    {
    }
}
