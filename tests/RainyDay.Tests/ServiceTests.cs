/*
 * Runs the service's host, or the built service process, and checks its console output, event log,
 * notifications and mails. Each test first calls ConfigureAsync, which gives it a fresh data
 * folder and usually a SQLite database. RunService then starts the service on those settings and
 * stops it once the expected text appears. Without a licence, the service logs and mails the
 * refusal and keeps beating, but writes no backup.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Helpers;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Service.Contracts;

namespace RainyDay.Tests;

[Collection("Service")]
public class ServiceTests
{
    [Fact]
    public async Task Service_waits_for_settings_and_stops_on_a_missing_database()
    {
        // With no settings stored, the service has no connection details and reports that it is
        // waiting.
        await ServiceHarness.ConfigureAsync();
        Assert.Contains("No Database credentials provided, waiting 5 minutes", ServiceHarness.RunService("waiting 5 minutes"));

        // createDatabase false leaves missing.db uncreated, so the service stops at its database
        // check and never logs a heartbeat.
        var missing = TestDatabases.Sqlite();
        missing.Database = "missing.db";
        await ServiceHarness.ConfigureAsync(missing, createDatabase: false);
        var output = ServiceHarness.RunService("doesn't exist");
        Assert.Contains("Cannot connect to the database named missing.db or it doesn't exist", output);
        Assert.DoesNotContain("Heartbeat", output);
    }

    [Fact]
    public async Task Unlicensed_service_migrates_beats_logs_mails_and_holds_backups()
    {
        using var smtp = new SmtpSink();
        await ServiceHarness.ConfigureAsync(TestDatabases.Sqlite(), smtpPort: smtp.Port);
        using (var organisations = ServiceHost.GetRequiredService<IOrganisationRepository>())
        {
            // Its start time lies a day back, yet no backup row may be written while the service
            // is unlicensed, as the last assertion checks.
            await organisations.AddAsync(new Organisation { Name = "Contoso", Url = "http://127.0.0.1:1/contoso", PAT = "pat", Enabled = true, BackupStartTime = DateTime.Now.AddDays(-1), BackupRepos = true });
        }

        // The service runs until its "not licensed" mail has arrived and been logged.
        var output = ServiceHarness.RunService(o => o.Contains($"v{RainyDayVariables.Version} - Heartbeat") && smtp.Mail.Contains("is not licensed")
            && ServiceHarness.QueryAsync(c => c.Notifications.AnyAsync()).GetAwaiter().GetResult());
        Assert.Contains("Product is not licenced", output);

        // The refused serial is logged as Critical with InvalidSerialNo, and heartbeats are logged
        // as Information.
        Assert.Contains(await ServiceHarness.QueryAsync(c => c.EventLog.ToListAsync()), x => x.LogType == LogEntryType.Critical && x.Description.Contains("InvalidSerialNo"));
        Assert.Contains(await ServiceHarness.QueryAsync(c => c.EventLog.ToListAsync()), x => x.LogType == LogEntryType.Information && x.Description.Contains("Heartbeat"));
        Assert.Equal(NotificationType.NotLicenced, (await ServiceHarness.QueryAsync(c => c.Notifications.SingleAsync())).Type);
        Assert.Empty(await ServiceHarness.QueryAsync(c => c.Backups.ToListAsync()));
    }

    [Fact]
    public async Task Service_keeps_beating_without_a_mail_server()
    {
        await ServiceHarness.ConfigureAsync(TestDatabases.Sqlite());
        // The second heartbeat comes 30 seconds after the refused licence.
        var output = ServiceHarness.RunService(o => o.Split("Heartbeat at").Length > 2);
        Assert.Contains("Product is not licenced", output);
    }

    [Fact]
    public async Task Task_master_ends_its_run_without_an_output_folder()
    {
        await ServiceHarness.ConfigureAsync(TestDatabases.Sqlite());
        var configuration = ServiceHost.GetRequiredService<IConfigurationHelper>();
        // The empty output folder is saved through Update, so the task master reads it from the
        // settings.
        configuration.Settings.OutputFolder = string.Empty;
        configuration.Update(configuration.Settings);

        var taskMaster = ServiceHost.GetRequiredService<ITaskMaster>();
        // The test then polls IsRunning for up to ten seconds for the run to end before it checks
        // the log entry.
        taskMaster.Run(CancellationToken.None);
        ServiceHarness.WaitUntil(() => !taskMaster.IsRunning, "the run to end", 10);
        Assert.Contains(await ServiceHarness.QueryAsync(c => c.EventLog.ToListAsync()), x => x.Description == "Output Folder has not been set");
    }

    [Fact]
    public async Task Admin_password_is_stored_salted_and_validated()
    {
        await ServiceHarness.ConfigureAsync(TestDatabases.Sqlite());
        using var settingsRepository = ServiceHost.GetRequiredService<ISettingsRepository>();
        var settings = await settingsRepository.FindAsync();
        // The stored value is not the plain MD5 of the password, yet validation still accepts the
        // right password and rejects a wrong one.
        Assert.NotEqual(HashHelper.CalculateMD5Hash("secret"), settings.AdminPassword);
        Assert.True(await settingsRepository.ValidateCredentialsAsync("admin", "secret"));
        Assert.False(await settingsRepository.ValidateCredentialsAsync("admin", "wrong"));

        // A password stored by an earlier version still signs in.
        settings.AdminPassword = HashHelper.CalculateMD5Hash("older");
        // The older hash is saved through the repository so that the validation below reads it
        // from the database.
        await settingsRepository.AddOrUpdateAsync(settings);
        Assert.True(await settingsRepository.ValidateCredentialsAsync("admin", "older"));
    }

    [Fact]
    public async Task Event_log_keeps_information_only_at_the_verbose_level()
    {
        // At ErrorsOnly, the Information entry is dropped while Critical is kept. After the switch
        // to Verbose, Information is stored, so the level is read on each call.
        await ServiceHarness.ConfigureAsync(TestDatabases.Sqlite(), loggingLevel: LoggingLevel.ErrorsOnly);
        var logger = ServiceHost.Provider.GetRequiredService<ILoggingService<ServiceTests>>();
        await logger.LogEventAsync(LogEntryType.Information, "quiet");
        await logger.LogEventAsync(LogEntryType.Critical, "loud");

        using (var settingsRepository = ServiceHost.GetRequiredService<ISettingsRepository>())
        {
            var settings = await settingsRepository.FindAsync();
            settings.LoggingLevel = LoggingLevel.Verbose;
            await settingsRepository.AddOrUpdateAsync(settings);
        }
        await logger.LogEventAsync(LogEntryType.Information, "chatty");

        var stored = (await ServiceHarness.QueryAsync(c => c.EventLog.ToListAsync())).Select(x => x.Description);
        Assert.Equal(new[] { "chatty", "loud" }, stored.OrderBy(x => x));
    }

    [Fact]
    public async Task Notifications_are_mailed_over_smtp_and_logged()
    {
        using var smtp = new SmtpSink();
        await ServiceHarness.ConfigureAsync(TestDatabases.Sqlite(), smtpPort: smtp.Port);
        var organisation = new Organisation { Name = "Contoso", PATExpiry = new DateTime(2030, 1, 2) };
        using (var notifications = ServiceHost.GetRequiredService<INotificationHelper>())
        {
            await notifications.NotifyUnlicensedAsync();
            // Newlines in a failure message are sent as <br /> in the mail.
            await notifications.NotifyBackupFailureAsync("disk full\nretry later");
            await notifications.NotifyBackupFailureAsync(new InvalidOperationException("network down"));
            await notifications.TryNotifyPATExpiryAsync(PATStatus.Expiring, organisation);
            await notifications.TryNotifyPATExpiryAsync(PATStatus.Expired, organisation);
            await notifications.TryNotifyPATExpiryAsync(PATStatus.Invalid, organisation);
            // PATStatus.Ok sends and logs nothing, so the list below has six helper notifications
            // plus the settings test.
            await notifications.TryNotifyPATExpiryAsync(PATStatus.Ok, organisation);
            await notifications.SendTestEmailAsync(new EmailSettings { Server = "127.0.0.1", Port = smtp.Port, SenderName = "Test", SenderEmailAddress = "sender@example.test" });
        }

        // The test mail is sent last; once it arrives, every text is checked in the collected
        // output.
        smtp.WaitForMail("test e-mail");
        foreach (var text in new[] { "is not licensed", "disk full<br />retry later", "network down", "for Contoso expires soon", "for Contoso has expired", "for Contoso is not valid", "From: Test <sender@example.test>" })
        {
            Assert.Contains(text, smtp.Mail);
        }
        var logged = await ServiceHarness.QueryAsync(c => c.Notifications.Select(x => x.Type).ToListAsync());
        // Types are logged in the order they were sent, one per notification.
        Assert.Equal(new[] { NotificationType.NotLicenced, NotificationType.BackupFailureWarning, NotificationType.BackupFailureWarning, NotificationType.PATExpiring, NotificationType.PATExpired, NotificationType.PATInvalid, NotificationType.SettingsTest }, logged);
    }
}
