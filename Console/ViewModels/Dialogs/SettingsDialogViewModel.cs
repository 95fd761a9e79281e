/*
 * Edits the system settings row in one Settings object that every bound property reads and writes.
 * LoadAsync must run first; it replaces that object with the stored one and refreshes all
 * bindings. Save writes the whole object back, and the test e-mail sends through it even when
 * unsaved. Unregister calls the licence helper after a confirmation. Save and Unregister end with
 * NotifyOnComplete(true) so the caller reloads, Cancel with false, and each failure clears IsBusy
 * and reports through NotifyErrorOccurred.
 */
using System;
using System.Collections.Generic;
using System.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;

namespace Console.ViewModels.Dialogs;

/// <summary>
/// View model for the system settings: the SMTP server notifications go through, the logging level
/// and the preview features; it also sends a test e-mail and removes the registration.
/// </summary>
public class SettingsDialogViewModel : ViewModel
{
    /// <summary>
    /// Starts as a blank Settings so bindings have something to read before LoadAsync swaps in the
    /// stored row. Because every property below goes through this one field, SaveCommand and
    /// TestEmailCommand always see the user's latest edits.
    /// </summary>
    private Settings _settings = new Settings();
    private string? _status;

    public string SmtpServer { get => _settings.SmtpServer; set { _settings.SmtpServer = value; NotifyPropertyChanged(nameof(SmtpServer)); } }
    public int? SmtpPort { get => _settings.SmtpPort; set { _settings.SmtpPort = value; NotifyPropertyChanged(nameof(SmtpPort)); } }
    public bool SmtpUseAuthentication { get => _settings.SmtpUseAuthentication; set { _settings.SmtpUseAuthentication = value; NotifyPropertyChanged(nameof(SmtpUseAuthentication)); } }
    public string SmtpUsername { get => _settings.SmtpUsername; set { _settings.SmtpUsername = value; NotifyPropertyChanged(nameof(SmtpUsername)); } }
    public string SmtpPassword { get => _settings.SmtpPassword; set { _settings.SmtpPassword = value; NotifyPropertyChanged(nameof(SmtpPassword)); } }
    public string SmtpFromEmailAddress { get => _settings.SmtpFromEmailAddress; set { _settings.SmtpFromEmailAddress = value; NotifyPropertyChanged(nameof(SmtpFromEmailAddress)); } }
    public LoggingLevel SelectedLoggingLevel { get => _settings.LoggingLevel; set { _settings.LoggingLevel = value; NotifyPropertyChanged(nameof(SelectedLoggingLevel)); } }
    public bool EnablePreviewFeatures { get => _settings.EnablePreviwFeatures; set { _settings.EnablePreviwFeatures = value; NotifyPropertyChanged(nameof(EnablePreviewFeatures)); } }
    /// <summary>
    /// Built once per view model from the LoggingLevel enum, giving the combo box one option per
    /// value.
    /// </summary>
    public List<ComboEnumOption<LoggingLevel>> LoggingLevels { get; } = EnumUtils.ToOptions<LoggingLevel>();

    public string? Status
    {
        get => _status;
        set
        {
            _status = value;
            NotifyPropertyChanged(nameof(Status));
        }
    }

    public ICommand SaveCommand => new DelegateCommand(async () =>
    {
        try
        {
            IsBusy = true;
            using (var settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>())
            {
                // The whole object is written, so fields the dialog does not show, such as the
                // licence fields, go back as they were loaded.
                await settingsRepo.AddOrUpdateAsync(_settings);
            }
            IsBusy = false;
            // Completion is signalled only after the save returns; on an exception the dialog
            // stays open and the error is reported instead.
            NotifyOnComplete(true);
        }
        catch (Exception e)
        {
            IsBusy = false;
            NotifyErrorOccurred(e);
        }
    });

    /// <summary>
    /// Sends the test e-mail through the settings as they stand in the dialog, saved or not.
    /// </summary>
    public ICommand TestEmailCommand => new DelegateCommand(async () =>
    {
        try
        {
            IsBusy = true;
            Status = "Sending...";
            using (var notificationHelper = ServiceHost.GetRequiredService<INotificationHelper>())
            {
                // ToEmailSettings turns the current, possibly unsaved, SMTP fields into the shape
                // the notification helper sends with; the command stays disabled while SmtpServer
                // is empty or whitespace.
                await notificationHelper.SendTestEmailAsync(_settings.ToEmailSettings());
            }
            Status = "Test e-mail sent";
            IsBusy = false;
        }
        catch (Exception e)
        {
            // A failed send clears the status text so "Sending..." does not stay on screen beside
            // the error.
            Status = string.Empty;
            IsBusy = false;
            NotifyErrorOccurred(e);
        }
    }, () => !string.IsNullOrWhiteSpace(SmtpServer));

    public ICommand UnregisterCommand => new DelegateCommand(async () =>
    {
        try
        {
            // Declining returns before IsBusy is set, so nothing changes and the dialog stays
            // open; the command is enabled only while the loaded settings say the installation is
            // registered.
            if (!await UI.ShowConfirmationDialogAsync("Unregister", "Remove the registration of this installation? Backups stop until it is registered again."))
                return;

            IsBusy = true;
            using (var licenceHelper = ServiceHost.GetRequiredService<ILicenceHelper>())
            {
                await licenceHelper.UnRegisterAsync();
            }
            IsBusy = false;
            // Passing true makes the dialog's OnClosed report that something changed, so the
            // caller reloads and sees the unregistered state.
            NotifyOnComplete(true);
        }
        catch (Exception e)
        {
            IsBusy = false;
            NotifyErrorOccurred(e);
        }
    }, () => _settings.Registered);

    /// <summary>
    /// False tells the caller nothing was applied; the edits held in the settings object are
    /// dropped without being saved.
    /// </summary>
    public ICommand CancelCommand => new DelegateCommand(() => NotifyOnComplete(false));

    public async Task LoadAsync()
    {
        try
        {
            IsBusy = true;
            using (var settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>())
            {
                // The loaded object replaces the field outright, so the property wrappers all
                // point at new data.
                _settings = await settingsRepo.FindAsync();
            }
            // Raised for every property at once because each wrapper reads from the replaced
            // object; without it bound controls would keep showing the blank defaults.
            NotifyAllPropertiesDidChange();
            IsBusy = false;
        }
        catch (Exception e)
        {
            IsBusy = false;
            // After a failed load the blank Settings object stays in place, so a later save would
            // write those defaults.
            NotifyErrorOccurred(e);
        }
    }
}
