/*
 * Registers the backup service graph with the dependency injection container. It adds one shared
 * task master and one shared generic logging service, per-scope managers for organisation,
 * project, repository, branch, work item, attachment and feed backups, a per-scope git download
 * provider, and the background worker that drives runs.
 */
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Service.Contracts;
using Velribex.DevOps.Service.Providers;
using Velribex.DevOps.Service.Providers.BackupProviders;
using Velribex.DevOps.Service.Providers.Tasks;
using Velribex.DevOps.Service;


namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Extension methods for setting up core DevOps services in an <see cref="IServiceCollection" />.
/// </summary>
public static class ServicesCollectionExtensions
{
    /// <summary>
    /// Adds the ADB Backup services to the <see cref="IServiceCollection" />.
    /// </summary>
    public static void AddAdbServices(this IServiceCollection services)
    {
        
        services.AddSingleton<ITaskMaster, TaskMaster>();
        services.AddSingleton(typeof(ILoggingService<>), typeof(LoggingService<>));
        // Scoped managers get one instance per scope, so managers that depend on each other, such
        // as the project manager on IBackupManager, share that scope's instance.
        services.AddScoped<IBackupManager, BackupManager>();
        services.AddScoped<IOrganisationBackupManager, BackupOrganisationTask>();
        services.AddScoped<IGitDownloadProvider, GitDownloadProvider>();
        services.AddScoped<IProjectBackupManager, ProjectBackupManager>();
        services.AddScoped<IProjectWorkItemsBackupManager, ProjectWorkItemsBackupManager>();
        services.AddScoped<IProjectRepositoryBackupManager, ProjectRepositoryBackupManager>();
        services.AddScoped<IRepoBranchBackupManager, RepoBranchBackupManager>();
        services.AddScoped<IProjectWorkItemAttachmentsBackupManager, ProjectWorkItemAttachmentsBackupManager>();
        services.AddScoped<IFeedBackupManager, FeedBackupManager>();
        services.AddScoped<IFeedArtifactBackupManager, FeedArtifactBackupManager>();
        
        services.AddHostedService<WorkerService>();
    }
}
