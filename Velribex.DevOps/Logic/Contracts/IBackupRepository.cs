/*
 * Declares lookups over stored backup runs: a run and its organisation-level feeds by the run's
 * id, and a project's share of a run and its feeds by the project backup id.
 */
using Velribex.DevOps.Entities;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The records of backup runs.
/// </summary>
public interface IBackupRepository : IDisposable
{
    Task<BackupEntry> FindAsync(int backupId);
    Task<List<BackupFeed>> FindOrganisastionFeedsAsync(int backupId);
    Task<BackupProject> FindProjectDetails(int projectBackupId);
    Task<List<BackupFeed>> FindProjectFeedsAsync(int projectBackupId);
}
