using System;
using System.Threading.Tasks;
using Velribex.DevOps.Entities;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Database;

/// <summary>
/// The tables and checks shared by the SQL Server, MySQL and SQLite contexts.
/// </summary>
public abstract class BaseDataContext : DbContext, IDataContext
{
  private string _connectionString;

  public DbSet<Organisation> Organisations { get; set; }
  public DbSet<Project> Projects { get; set; }
  public DbSet<Repository> Repositories { get; set; }
  public DbSet<Branch> Branches { get; set; }
  public DbSet<ProjectWiki> Wikis { get; set; }
  public DbSet<ProjectPipeline> Pipelines { get; set; }
  public DbSet<WorkItemType> WorkItemTypes { get; set; }
  public DbSet<ArtifactFeed> Feeds { get; set; }
  public DbSet<AvailableFeed> AvailableFeeds { get; set; }
  public DbSet<Settings> Settings { get; set; }
  public DbSet<LogEntry> EventLog { get; set; }
  public DbSet<NotificationLogEntry> Notifications { get; set; }
  public DbSet<BackupEntry> Backups { get; set; }
  public DbSet<BackupProject> ProjectBackups { get; set; }
  public DbSet<BackupFeed> FeedBackups { get; set; }
  public DbSet<BackupFeedArtifact> FeedArtifactBackups { get; set; }
  public DbSet<BackupRepo> RepoBackups { get; set; }
  public DbSet<BackupRepoBranch> RepoBranchBackups { get; set; }
  public DbSet<BackupWorkItem> WorkItemBackups { get; set; }
  public DbSet<BackupWorkItemAttachment> WorkItemAttachmentBackups { get; set; }

  /// <summary>
  /// The connection string of the target database; a context built with an empty one (SQLite)
  /// takes it over when it is set.
  /// </summary>
  public string ConnectionString
  {
    get => _connectionString;
    set
    {
      _connectionString = value;
      if (!string.IsNullOrEmpty(value) && Database.GetConnectionString() != value)
      {
        Database.SetConnectionString(value);
      }
    }
  }

  protected abstract string MasterConnectionString { get; }

  protected BaseDataContext() { }

  protected BaseDataContext(DbContextOptions options) : base(options) { }

  public abstract void EnsureConfigured();

  public abstract Task EnsureConfiguredAsync();

  public abstract bool CheckRequiresMigration();

  public abstract Task<bool> CheckRequiresMigrationAsync();

  public abstract Task<bool> CanConnectToServerAsync();

  public virtual Task<bool> ExistsAsync()
  {
    return Database.CanConnectAsync();
  }

  /// <summary>
  /// Migrates the database when it lacks any migration, creating it first if it does not exist.
  /// </summary>
  public async Task EnsureDatabaseConfiguredAsync()
  {
    if (await CheckRequiresMigrationAsync())
    {
      await EnsureConfiguredAsync();
    }
  }
}
