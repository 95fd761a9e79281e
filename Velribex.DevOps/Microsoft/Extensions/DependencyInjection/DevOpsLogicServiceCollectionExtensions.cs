using Velribex.DevOps.Database;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Logic.Providers;
using Velribex.DevOps.Logic.Repositories;
using Velribex.DevOps.Logic.Tasks;

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// Extension methods for setting up the DevOps logic services in an <see cref="IServiceCollection" />.
    /// </summary>
    public static class DevOpsLogicServiceCollectionExtensions
    {
        /// <summary>
        /// Adds the local settings, the database, the repositories and the logic services used by
        /// both the worker service and the console.
        /// </summary>
        public static IServiceCollection AddDevOpsLogic(this IServiceCollection services)
        {
            // One instance per process, so a reload of the settings reaches every later context.
            services.AddSingleton<IConfigurationHelper, ConfigurationHelper>();
            // Scoped, so each scope, and each parallel backup body, gets its own data context.
            services.AddScoped<IDataContextFactory, DataContextFactory>();
            services.AddScoped<ISettingsRepository, SettingsRepository>();
            services.AddScoped<IOrganisationRepository, OrganisationRepository>();
            services.AddScoped<IProjectsRepository, ProjectsRepository>();
            services.AddScoped<IRepoRepository, RepoRepository>();
            services.AddScoped<IBranchRepository, BranchRepository>();
            services.AddScoped<IWorkItemRespository, WorkItemRepository>();
            services.AddScoped<IWikiRepository, WikiRepository>();
            services.AddScoped<IFeedRepository, FeedRepository>();
            services.AddScoped<IPipelineRepository, PipelineRepository>();
            services.AddScoped<ILoggingRepository, LoggingRepository>();
            services.AddScoped<INotificationRepository, NotificationRepository>();
            services.AddScoped<IBackupRepository, BackupRepository>();
            services.AddScoped<ILicenceHelper, LicenceHelper>();
            services.AddScoped<INotificationHelper, NotificationHelper>();
            services.AddScoped<ISyncOrganisationTask, SyncOrganisationTask>();
            services.AddScoped<IDevOpsProviderFactory, DevOpsProviderFactory>();
            return services;
        }
    }
}
