/*
 * Declares the backup database's tables and the few context members callers use, so code can work
 * against any provider's context through one interface. BaseDataContext implements it, with
 * DbContext supplying SaveChangesAsync and Attach. It is disposable, so a context can sit in a
 * using block.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velribex.DevOps.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Velribex.DevOps.Database;

/// <summary>
/// The tables of the backup database and the checks that connect, find and migrate it.
/// </summary>
public interface IDataContext : IDisposable
{
  DbSet<Organisation> Organisations { get; set; }
  DbSet<Project> Projects { get; set; }
  DbSet<Repository> Repositories { get; set; }
  DbSet<Branch> Branches { get; set; }
  DbSet<ProjectWiki> Wikis { get; set; }
  DbSet<ProjectPipeline> Pipelines { get; set; }
  DbSet<WorkItemType> WorkItemTypes { get; set; }
  DbSet<ArtifactFeed> Feeds { get; set; }
  DbSet<AvailableFeed> AvailableFeeds { get; set; }
  DbSet<Settings> Settings { get; set; }
  DbSet<LogEntry> EventLog { get; set; }
  DbSet<NotificationLogEntry> Notifications { get; set; }
  DbSet<BackupEntry> Backups { get; set; }
  DbSet<BackupProject> ProjectBackups { get; set; }
  DbSet<BackupFeed> FeedBackups { get; set; }
  DbSet<BackupFeedArtifact> FeedArtifactBackups { get; set; }
  DbSet<BackupRepo> RepoBackups { get; set; }
  DbSet<BackupRepoBranch> RepoBranchBackups { get; set; }
  DbSet<BackupWorkItem> WorkItemBackups { get; set; }
  DbSet<BackupWorkItemAttachment> WorkItemAttachmentBackups { get; set; }

  /// <summary>
  /// Writes every tracked change in one call and returns the number of rows affected, for example 3
  /// after adding one backup with two project rows.
  /// </summary>
  Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);

  EntityEntry<TEntity> Attach<TEntity>(TEntity entity) where TEntity : class;

  /// <summary>
  /// Provider-specific check of the server alone, while ExistsAsync in BaseDataContext asks whether
  /// the database itself accepts a connection.
  /// </summary>
  Task<bool> CanConnectToServerAsync();

  Task<bool> ExistsAsync();

  /// <summary>
  /// In BaseDataContext this migrates only when CheckRequiresMigrationAsync reports pending
  /// migrations, so calling it on an up-to-date database does no further work.
  /// </summary>
  Task EnsureDatabaseConfiguredAsync();
}
