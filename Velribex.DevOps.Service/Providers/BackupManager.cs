using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Service.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Service.Providers;

/// <summary>
/// Provides functionality for managing backups.
/// </summary>
public class BackupManager : IBackupManager
{
    /// <summary>
    /// Every call goes through the factory's Context, so all reads and writes in this class share
    /// whatever context the factory hands out.
    /// </summary>
    private readonly IDataContextFactory _dataContext;
    private readonly IOrganisationRepository _organisationRepository;

    /// <summary>
    /// Initializes a new instance of the <see cref="BackupManager"/> class.
    /// </summary>
    /// <param name="dataContext">The data context.</param>
    /// <param name="organisationRepository">The organisation repository.</param>
    public BackupManager(IDataContextFactory dataContext, IOrganisationRepository organisationRepository)
    {
        _dataContext = dataContext;
        _organisationRepository = organisationRepository;
    }

    /// <summary>
    /// Finds a backup by its ID.
    /// </summary>
    /// <param name="backupId">The ID of the backup to find.</param>
    /// <returns>The found backup.</returns>
    /// <exception cref="Exception">Thrown when the backup is not found.</exception>
    public async Task<BackupEntry> FindAsync(int backupId)
    {
        // Projects and Organisation are loaded eagerly so callers can use them without another
        // query.
        var backupEntry = await _dataContext.Context.Backups
                          .Include(x => x.Projects)
                          .Include(x => x.Organisation)
                          .FirstOrDefaultAsync(x => x.Id.Equals(backupId));

        if (backupEntry == null)
        {
            throw new Exception($"Backup not found: {backupId}");
        }

        return backupEntry;
    }

    /// <summary>
    /// Completes a backup.
    /// </summary>
    /// <param name="backupId">The ID of the backup to complete.</param>
    public async Task CompleteBackupAsync(int backupId)
    {
        var backup = await FindAsync(backupId);
        backup.Status = BackupStatus.Completed;
        backup.EndTime = DateTime.Now;
        // Duration is end minus start, e.g. started 10:00:00, completed 10:12:30 gives 00:12:30.
        backup.Duration = backup.EndTime - backup.StartTime;

        _dataContext.Context.Backups.Update(backup);
        await _dataContext.Context.SaveChangesAsync();
        // Runs after the backup is saved so the organisation mirrors the stored status, end time
        // and id.
        await UpdateOrgStatusAsync(backup);
    }

    /// <summary>
    /// Fails a backup.
    /// </summary>
    /// <param name="backupId">The ID of the backup to fail.</param>
    /// <param name="status">The status of the backup.</param>
    /// <param name="reason">The reason for the failure.</param>
    public async Task FailBackupAsync(int backupId, BackupStatus status, string reason)
    {
        var backup = await FindAsync(backupId);
        backup.Status = status;
        backup.EndTime = DateTime.Now;
        backup.Duration = backup.EndTime - backup.StartTime;
        backup.Reason = reason;

        _dataContext.Context.Backups.Update(backup);
        await _dataContext.Context.SaveChangesAsync();
        await UpdateOrgStatusAsync(backup);
    }

    /// <summary>
    /// Starts a backup.
    /// </summary>
    /// <param name="organisation">The organisation to backup.</param>
    /// <returns>The ID of the new backup.</returns>
    public async Task<int> StartBackupAsync(Organisation organisation)
    {
        // Reloads the organisation by id so the new entry links to a stored organisation rather
        // than to the caller's instance.
        Organisation org = await _organisationRepository.FindAsync(organisation.Id);

        var backup = new BackupEntry
        {
            OrganisationId = org.Id,
            Status = BackupStatus.InProgress,
            StartTime = DateTime.Now
        };

        _dataContext.Context.Backups.Add(backup);

        try
        {
            await _dataContext.Context.SaveChangesAsync();
        }
        catch (Exception)
        {
            // Detaches the unsaved entry so a later SaveChanges on the same context does not retry
            // the failed insert.
            _dataContext.Context.Backups.Remove(backup);
            throw;
        }
        // At this point EndTime is not yet set, so the organisation's last-backed-up time takes
        // whatever the new entry holds.
        await UpdateOrgStatusAsync(backup);
        // The id is only valid after the save above has assigned it.
        return backup.Id;

    }

    /// <summary>
    /// Updates a backup.
    /// </summary>
    /// <param name="item">The backup to update.</param>
    public async Task UpdateAsync(BackupEntry item)
    {
        // Attach first so an item loaded by another context can be tracked here before being
        // marked as modified.
        _dataContext.Context.Attach(item);
        _dataContext.Context.Backups.Update(item);
        await _dataContext.Context.SaveChangesAsync();
    }

    /// <summary>
    /// Update statistics for a backup
    /// </summary>
    /// <param name="backupId">The ID of the backup.</param>
    /// <exception cref="Exception">Thrown when the backup is not found.</exception>
    public async Task UpdateStatisticsAsync(int backupId)
    {
        // Projects and Feeds are written through other contexts, so they are loaded here.
        var backup = await _dataContext.Context.Backups.Include(x => x.Projects).Include(x => x.Feeds).FirstOrDefaultAsync(x => x.Id.Equals(backupId));
        if (backup == null)
        {
            throw new Exception($"Backup not found: {backupId}");
        }

        backup.ProjectCount = backup.Projects.Count;
        int repos = 0;
        int items = 0;
        int arts = 0;
        int branchCount = 0;
        // Totals are summed from each project's own stored counts, so project statistics should be
        // updated before this is called.
        foreach (var project in backup.Projects)
        {
            repos += project.RepoCount;
            items += project.WorkItemCount;
            arts += project.ArtifactCount;
            branchCount += project.BranchCount;
        }
        foreach (var feed in backup.Feeds)
        {
            // Feed artifacts are added to the project artifacts, e.g. 3 from projects plus 2 from
            // feeds gives 5.
            arts += feed.ArtifactCount;
        }
        backup.ArtifactCount = arts;
        backup.WorkItemsCount = items;
        backup.RepoCount = repos;
        backup.BranchCount = branchCount;
        _dataContext.Context.Backups.Update(backup);
        await _dataContext.Context.SaveChangesAsync();
    }

    /// <summary>
    /// Updates the status of an organisation.
    /// </summary>
    /// <param name="backupEntry">The entry used to extract organisation status information.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    private async Task UpdateOrgStatusAsync(BackupEntry backupEntry)
    {
        var org = await _organisationRepository.FindAsync(backupEntry.OrganisationId);
        // This context has tracked the organisation since the run started; the stored row is read
        // again so that columns written during the run, such as LastWorkItemSync, are kept.
        await _dataContext.Context.Organisations.Entry(org).ReloadAsync();
        org.LastBackedUp = backupEntry.EndTime;
        org.LastBackupId = backupEntry.Id;
        org.BackupStatus = backupEntry.Status;
        await _organisationRepository.UpdateAsync(org);
    }
}
