/*
 * Runs as the hosted background loop of the backup service. Startup waits for a connection string,
 * then checks that the database server and database can be reached and calls
 * EnsureDatabaseConfiguredAsync; if either check fails, the method returns and no backups run.
 * Afterwards each pass reloads configuration, logs a heartbeat, validates the licence and, when
 * allowed, starts the task master. It then sleeps for the current delay until the stopping token
 * fires.
 */
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Service.Contracts;
using Microsoft.Extensions.Hosting;

namespace Velribex.DevOps.Service;

/// <summary>
/// The main worker service.
/// </summary>
public class WorkerService : BackgroundService
{
    private const string AppName = "RainyDay Backup Service";
    private readonly ILoggingService<WorkerService> _logservice;
    private readonly ITaskMaster _taskManager;
    private IConfigurationHelper _configurationHelper;
    /// <summary>
    /// Starts true so the first pass only waits. It is cleared at the end of every pass, and a
    /// failed licence check sets it again just for that pass, so the task master is started only
    /// from the second pass and only when that pass's licence check passed.
    /// </summary>
    private bool _shouldSkip = true;
    /// <summary>
    /// Seconds between passes: 10 until a run is started, then 300; a failed licence check sets 30,
    /// which holds until a later run start sets 300.
    /// </summary>
    private double _delay = 10;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkerService"/> class.
    /// </summary>
    public WorkerService(ITaskMaster taskManager, ILoggingService<WorkerService> logservice, IConfigurationHelper configurationHelper)
    {
        _logservice = logservice;
        _taskManager = taskManager;
        _configurationHelper = configurationHelper;
    }

    /// <summary>
    /// Executes the background service task asynchronously.
    /// </summary>
    /// <param name="stoppingToken">The cancellation token.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Kept set while the database is unchecked and cleared only once startup succeeds; an
        // early return leaves it set.
        _logservice.DisableDatabase = true;

        // Blocks startup until a connection string exists, reloading configuration every five
        // minutes; stopping the service ends the wait.
        while (!_configurationHelper.HasConnectionString)
        {
            await _logservice.LogEventAsync(LogEntryType.Information, $"No Database credentials provided, waiting 5 minutes: {DateTime.Now}");
            await Task.Delay(TimeSpan.FromMinutes(5), stoppingToken);
            _configurationHelper.Load();
        }
        // Startup database
        using (IDataContextFactory datafactory = ServiceHost.GetRequiredService<IDataContextFactory>())
        using (IDataContext dataContext = datafactory.Context)
        {
            await _logservice.LogEventAsync(LogEntryType.Information, $"{AppName} - Connecting to the database server instance {datafactory.Settings.Server} and database named {datafactory.Settings.Database}. - {DateTime.Now}");
            if (!await dataContext.CanConnectToServerAsync())
            {
                await _logservice.LogEventAsync(LogEntryType.Error, $"{AppName} - Cannot connect to the server instance {datafactory.Settings.Server}. - {DateTime.Now}");
                // Returning ends ExecuteAsync, so the heartbeat loop never starts in this process.
                return;
            }

            if (!await dataContext.ExistsAsync())
            {
                await _logservice.LogEventAsync(LogEntryType.Error, $"{AppName} - Cannot connect to the database named {datafactory.Settings.Database} or it doesn't exist. - {DateTime.Now}");
                return;
            }

            await _logservice.LogEventAsync(LogEntryType.Information, $"{AppName} - Checking database for model changes at: {DateTime.Now}");

            await dataContext.EnsureDatabaseConfiguredAsync();
        }

        _logservice.DisableDatabase = false;
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                try
                {
                    // A failure while reloading configuration is swallowed so the heartbeat and
                    // licence check still run this pass.
                    _configurationHelper.Load();
                }
                catch (Exception)
                {
                }

                await _logservice.LogEventAsync(LogEntryType.Information, $"{AppName} v{RainyDayVariables.Version} - Heartbeat at: {DateTime.Now}");


                var licenceCheck = await ServiceHost.GetRequiredService<ILicenceHelper>().ValidateRegistrationAsync();
                if (licenceCheck.Valid != Common.Activation.BrineRel.ValidationResult.Valid)
                {
                    licenceCheck.Messages.Add("Caller: WorkerService.ExecuteAsync");
                    await _logservice.LogEventAsync(LogEntryType.Critical, licenceCheck.ToString());
                    await ServiceHost.GetRequiredService<INotificationHelper>().NotifyUnlicensedAsync();
                    _delay = 30;
                    _shouldSkip = true;
                }

                // Does not start a second run while the task master reports one in progress.
                if (!_taskManager.IsRunning && !_shouldSkip)
                {
                    _delay = 300;
                    _taskManager.Run(stoppingToken);
                }

                _shouldSkip = false;
                await Task.Delay(TimeSpan.FromSeconds(_delay), stoppingToken);
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
