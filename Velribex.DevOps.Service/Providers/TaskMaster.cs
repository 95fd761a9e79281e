/*
 * Runs one background backup pass. Run loads configuration and makes sure the output folder
 * exists, then hands over to DoWorkAsync. DoWorkAsync checks the licence, backs up each
 * organisation that is due for the licensed edition, and then synchronises connection
 * configurations. Each organisation's failure is caught, recorded and notified, so the loop moves
 * on to the next one. Errors outside that loop are logged, notified and rethrown. The static
 * running flag is set when a pass starts and cleared when it stops early, finishes or fails inside
 * DoWorkAsync.
 */
using Velribex.Common.Activation.BrineRel;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Extensions;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Logic.Models;
using Velribex.DevOps.Service.Contracts;
using Velribex.DevOps.Service.Providers.Tasks;
using System.Threading;

namespace Velribex.DevOps.Service.Providers;

/// <summary>
/// Main background task service.  Controls continuous backup based on non-overlapping processing interval.
/// </summary>
public class TaskMaster : TaskBase, ITaskMaster
{
    /// <summary>
    /// Being static, this flag is shared by every TaskMaster instance in the process, so IsRunning
    /// reports a pass started by any of them.
    /// </summary>
    private static bool _isRunning;

    public bool IsRunning
    {
        get { return _isRunning; }
    }

    public bool AppHelper { get; private set; }

    public TaskMaster(ILoggingService<TaskMaster> logservice)
        : base(logservice)
    {
    }

    /// <summary>
    /// Start service
    /// </summary>
    public void Run(CancellationToken stoppingToken)
    {
        // Set before the task is queued so IsRunning reads true at once, before the background
        // work has begun.
        _isRunning = true;
        // The token only stops the task from starting if it is cancelled before scheduling. It is
        // not passed into the work, so a pass that has begun runs to its end.
        Task.Factory.StartNew(async () =>
        {
            var configHelper = ServiceHost.GetRequiredService<IConfigurationHelper>();
            // A failed Load is ignored, so the OutputFolder check below is what stops the run when
            // settings are unavailable; a stopped run clears the flag so the next loop can start one.
            try
            {
                configHelper.Load();
            }
            catch (Exception) 
            {
                //Ignore this exception due to configuration not being available yet
            }

            // An empty or missing folder ends the pass before any licence or backup work is done.
            if (string.IsNullOrEmpty(configHelper.Settings.OutputFolder))
            {
                await Logger.LogEventAsync(LogEntryType.Error, "Output Folder has not been set");
                _isRunning = false;
                return;
            }
            // The folder is created on demand, and a failure to create it ends the pass with the
            // flag cleared.
            if (!Directory.Exists(configHelper.Settings.OutputFolder))
            {
                try
                {
                    Directory.CreateDirectory(configHelper.Settings.OutputFolder);
                }
                catch (Exception ex)
                {
                    await Logger.LogEventAsync(LogEntryType.Error, $"Error occurred creating Ouput folder: {ex.ToFullErrorString()}");
                    _isRunning = false;
                    return;
                }
            }

            await Logger.LogEventAsync(LogEntryType.Information, $"Backing up to: {configHelper.Settings.OutputFolder}");

            // Awaited so the task does not finish until the whole backup and sync pass has
            // completed.
            await DoWorkAsync();
            return;
        }, stoppingToken);
    }

    /// <summary>
    /// Contol the background backup processes.
    /// </summary>
    /// <returns></returns>
    private async Task DoWorkAsync()
    {
        try
        {
            var notifcationHelper = ServiceHost.GetRequiredService<INotificationHelper>();
            _isRunning = true;
            // Starts as Free but is always replaced by the edition read from the licence result
            // below.
            ProductEdition licenceEdition = ProductEdition.Free;
            var licenceHelper = ServiceHost.GetRequiredService<ILicenceHelper>();
            LicenceCheckResult result = await licenceHelper.ValidateRegistrationAsync();
            // Any result other than Valid marks a failed licence check, yet the loop still runs: the
            // failure is only logged and notified, and the edition below is taken from the result
            // either way.
            if(result.Valid != ValidationResult.Valid)
            {
                // The caller note is added to the result's messages so the logged text shows where
                // the failed check came from.
                result.Messages.Add("Caller: TaskManager.DoWorkAsync");
                await Logger.LogEventAsync(LogEntryType.Error, result.ToString());
                await notifcationHelper.NotifyUnlicensedAsync();
            }

            licenceEdition = result.Details.Edition;

            using var organisationRepository = ServiceHost.GetRequiredService<IOrganisationRepository>();
            var backupManager = ServiceHost.GetRequiredService<IBackupManager>();
            await Logger.LogEventAsync(LogEntryType.Information, $"Check for pending backups...  - {DateTime.Now}");
            // Only organisations due for backup under this edition are returned, and their Count
            // appears in the log line.
            var pending = await organisationRepository.FindPendingAsync(licenceEdition);
            if (pending.Any())
            {
                await Logger.LogEventAsync(LogEntryType.Information, $"Found {pending.Count} organisation awaiting backup - {DateTime.Now}");
                // One backup manager serves every organisation in the loop and is disposed when
                // the pending block ends.
                using var backupOrganisationTask = ServiceHost.GetRequiredService<IOrganisationBackupManager>();
                foreach (Organisation organisation in pending)
                {
                    // A backup record is opened before the token is checked, so each organisation
                    // reached here ends with that record either completed or failed. This call
                    // sits outside the inner try, so an exception from it goes to the outer catch.
                    int curBackId = await backupManager.StartBackupAsync(organisation);

                    try {
                      // CheckPAT gives a first status, and an Ok result is then confirmed with a
                      // live call to the provider.
                      var pat = organisation.CheckPAT();
                      
                      if(pat == PATStatus.Ok)
                        {
                            try
                            {
                                // Any exception from building the provider or listing projects is
                                // taken to mean the token has expired.
                                var factory = ServiceHost.GetRequiredService<IDevOpsProviderFactory>();
                                using var devHelper = factory.Build(organisation.Url, organisation.PAT, organisation.OrganisationType);
                                await devHelper.FindProjectsAsync();
                            }
                            catch (Exception)
                            {
                                pat = PATStatus.Expired;
                            }
                        }
                        // This is called for every status, Ok included, so deciding whether a
                        // notice is due is left to TryNotifyPATExpiryAsync.
                        await notifcationHelper.TryNotifyPATExpiryAsync(pat, organisation);
                        // For a skipped organisation, the continue bypasses the statistics,
                        // completion and backup-time update below.
                        if (pat != PATStatus.Ok)
                        {
                            await Logger.LogEventAsync(LogEntryType.Error, $"Skiping Organisation {organisation.Name} due to invalid or expired Personal Access Token (PAT) - {DateTime.Now}");
                            await backupManager.FailBackupAsync(curBackId, BackupStatus.Failed, " invalid or expired Personal Access Token (PAT)");
                            continue;
                        }
                        
                        await Logger.LogEventAsync(LogEntryType.Information, $"Backing up {organisation.Name}: - {DateTime.Now}");
                        // An unsuccessful result is not thrown. The failure is only notified, and
                        // the record is still given statistics and completed.
                        var backupResult = await backupOrganisationTask.BackupAsync(organisation, curBackId, licenceEdition);
                        if (!backupResult.Success)
                        {
                            // For example, organisation "Alpha" with errors "x" and "y" gives a
                            // header naming Alpha, an "Error details:" line, then x and y each on
                            // its own line.
                            var errorMsg = "Backup for connection: " + organisation.Name + " completed with errors:" + Environment.NewLine;
                            errorMsg += "Error details: \n\n";
                            foreach (string err in backupResult.Errors)
                            {
                                errorMsg += err + Environment.NewLine;
                            }
                            await ServiceHost.GetRequiredService<INotificationHelper>().NotifyBackupFailureAsync(errorMsg);
                        }

                        await Logger.LogEventAsync(LogEntryType.Information, $"Updating {organisation.Name} configuration - timestamp - {DateTime.Now}");
                        // Statistics are written before the record is marked complete, and the
                        // organisation's backup time is updated last.
                        await backupManager.UpdateStatisticsAsync(curBackId);
                        await backupManager.CompleteBackupAsync(curBackId);
                        await organisationRepository.UpdateBackupTimeAsync(organisation.Id);
                    }
                    catch (Exception ex)
                    {
                        // Any exception after the record was opened lands here. The record is
                        // failed and the backup time still updated, and the loop then moves on to
                        // the next organisation.
                        await backupManager.FailBackupAsync(curBackId, BackupStatus.Failed, ex.Message);
                        await organisationRepository.UpdateBackupTimeAsync(organisation.Id);
                        
                        var notifcationMsg = "The backup for connection: '" + organisation.Name + "' did not complete" + Environment.NewLine;
                        notifcationMsg += "Error details: \n\n";
                        notifcationMsg += ex.ToFullErrorString() + Environment.NewLine;
                        // NextBackup is read after UpdateBackupTimeAsync has run; a forced run
                        // leaves it unset when none was planned, and the time is then left blank.
                        notifcationMsg += $"The next attempt will be at: {organisation.NextBackup?.ToString("hh:mm:ss dddd d MMMM yyyy")}";

                        await ServiceHost.GetRequiredService<INotificationHelper>().NotifyBackupFailureAsync(notifcationMsg);
                    }
                }
                await Logger.LogEventAsync(LogEntryType.Information, $"Completed backup - {DateTime.Now}");
            }
            else
            {
                await Logger.LogEventAsync(LogEntryType.Information, $"No pending backups found.  Waiting for next loop  - {DateTime.Now}");
            }

            // Runs after the backup step whether or not any organisations were pending.
            await UpdateStructureAsync(licenceEdition);

            _isRunning = false;
        }
        catch (Exception ex)
        {
            // Covers licence, repository and record-opening failures. The rethrow ends the pass
            // after the flag has been cleared.
            await Logger.LogErrorAsync(ex);
            await ServiceHost.GetRequiredService<INotificationHelper>().NotifyBackupFailureAsync(ex);
            _isRunning = false;
            throw;
        }
    }

    private async Task UpdateStructureAsync(ProductEdition edition)
    {
        using var updaterTask = ServiceHost.GetRequiredService<ISyncOrganisationTask>();
        // Synchronisation runs only when HasPendingSync reports work for this edition.
        if (await updaterTask.HasPendingSync(edition))
        {
            await Logger.LogEventAsync(LogEntryType.Information, $"Syncronising connection configurations - {DateTime.Now}");
            await updaterTask.UpdateAllAsync(edition);
        }
    }
}
