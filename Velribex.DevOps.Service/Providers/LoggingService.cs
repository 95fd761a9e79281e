/*
 * Writes a log message to the injected ILogger and, unless DisableDatabase is set, may also store
 * it through a logging repository resolved from a fresh DI scope. Critical, Debug, Error and
 * Warning entries are always stored. Information and Trace entries are stored only when the saved
 * settings' LoggingLevel is Verbose.
 */
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Service.Contracts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Velribex.DevOps.Service.Providers
{
    public class LoggingService<TCategoryName> : ILoggingService<TCategoryName>
    {
        /// <summary>
        /// Creates a short-lived scope per call, so the settings and logging repositories are
        /// resolved fresh each time rather than held by this service.
        /// </summary>
        private readonly IServiceScopeFactory _scopeFactory;
        public LoggingService(ILogger<TCategoryName> logger, IServiceScopeFactory scopeFactory)
        {
            Logger = logger;
            _scopeFactory = scopeFactory;
        }

        public ILogger<TCategoryName> Logger { get; private set; }
        public bool DisableDatabase { get; set; } = false;

        /// <summary>
        /// Prefixes the current local time and appends the full exception text from
        /// ToFullErrorString, then logs at Error level, which is always stored when the database is
        /// enabled.
        /// </summary>
        public Task LogErrorAsync(Exception ex)
        {
            return LogEventAsync(LogEntryType.Error, $"Exception Occurred - {DateTime.Now} \n\n {ex.ToFullErrorString()}");
        }

        public async Task LogEventAsync(LogEntryType logType, string description)
        {
            // Marks which levels reach the database; an entry type not listed in the switch is
            // neither logged nor stored.
            var shouldLog = false;
            switch (logType)
            {
                case LogEntryType.Critical:
                    Logger.LogCritical(description);
                    shouldLog = true;
                    break;

                case LogEntryType.Debug:
                    Logger.LogDebug(description);
                    shouldLog = true;
                    break;

                case LogEntryType.Error:
                    Logger.LogError(description);
                    shouldLog = true;
                    break;

                case LogEntryType.Information:
                    Logger.LogInformation(description);
                    break;

                case LogEntryType.Trace:
                    Logger.LogTrace(description);
                    break;

                case LogEntryType.Warning:
                    Logger.LogWarning(description);
                    shouldLog = true;
                    break;
            }
            if (!DisableDatabase)
            {
                using (var scope = _scopeFactory.CreateScope())
                {

                    var settingRepo = scope.ServiceProvider.GetRequiredService<ISettingsRepository>();
                    var loggingRepo = scope.ServiceProvider.GetRequiredService<ILoggingRepository>();


                    // Settings are loaded on every call with the database enabled, even for levels
                    // whose outcome does not depend on them.
                    var settings = await settingRepo.FindAsync();

                    // Example: with LoggingLevel not Verbose, an Information entry reaches the
                    // ILogger but no database row is written.
                    switch (logType)
                    {
                        case LogEntryType.Trace:
                            shouldLog = settings.LoggingLevel == LoggingLevel.Verbose;
                            break;
                        case LogEntryType.Information:
                            shouldLog = settings.LoggingLevel == LoggingLevel.Verbose;
                            break;
                    }

                    if (shouldLog)
                    {
                        await loggingRepo.LogEventAsync(logType, description);
                    }
                }
            }
        }
    }
}
