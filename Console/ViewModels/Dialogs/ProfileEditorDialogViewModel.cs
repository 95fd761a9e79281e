/*
 * Lets the user change the admin email address and password, keeping one validation flag for each,
 * which the two update commands use as their can-execute checks. Each password field setter reruns
 * ValidatePasswords and each email setter reruns ValidateEmails. Each of these resets its flag,
 * clears its message, and sets the flag only when no message was produced. LoadAsync has to run
 * before an email change can be enabled, because it stores the loaded address that counts as
 * unchanged. After a successful update, Status reports the result, and the inputs are cleared or
 * OnClearPasswords is raised.
 */
using System;
using System.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;

namespace Console.ViewModels.Dialogs;

public class ProfileEditorDialogViewModel : ViewModel
{
    private string? _username;
    private string? _status;

    /// <summary>
    /// Raised after a password update so the view can empty its password boxes; the empty default
    /// handler removes the need for a null check.
    /// </summary>
    public event EventHandler OnClearPasswords = (e, x) => { };

    private string? _adminPassword;
    private string? _adminPasswordConfirm;
    private string? _adminAddress;
    private string? _adminAddressConfirm;
    private string? _passwordMessage;
    private string? _emailMessage;
    /// <summary>
    /// Result of the last ValidatePasswords run, returned by UpdatePasswordCommand's can-execute
    /// delegate.
    /// </summary>
    private bool _passwordSet = false;
    /// <summary>
    /// Result of the last ValidateEmails run, returned by UpdateEmailAddressCommand's can-execute
    /// delegate.
    /// </summary>
    private bool _emailSet = false;
    private string? _currentPassword;
    /// <summary>
    /// The address as last loaded or saved; while it is blank, no email change can be enabled, and
    /// an address equal to it, ignoring case, counts as unchanged.
    /// </summary>
    private string? _originalEmailAddress;

    public ICommand CancelCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                try
                {
                    NotifyOnComplete(false);
                }
                catch (Exception e)
                {
                    NotifyErrorOccurred(e);
                }
            });
        }
    }

    public string? Status
    {
        get { return _status; }
        set
        {
            _status = value;
            NotifyPropertyChanged(nameof(Status), true);
        }
    }

    public string? PasswordMessage
    {
        get
        {
            return _passwordMessage;
        }
        set
        {
            _passwordMessage = value;
            // ShowPasswordMessage is derived from this message, so both are announced together.
            NotifyPropertiesChanged(nameof(PasswordMessage), nameof(ShowPasswordMessage));

        }
    }

    public bool ShowPasswordMessage
    {
        get
        {
            return !string.IsNullOrWhiteSpace(PasswordMessage);
        }
    }

    public string? EmailMessage
    {
        get
        {
            return _emailMessage;
        }
        set
        {
            _emailMessage = value;
            // ShowEmailMessage is derived from this message, so both are announced together.
            NotifyPropertiesChanged(nameof(EmailMessage), nameof(ShowEmailMessage));

        }
    }

    public bool ShowEmailMessage
    {
        get
        {
            return !string.IsNullOrWhiteSpace(EmailMessage);
        }
    }

    public string? Username
    {
        get { return _username; }
        set
        {
            _username = value; 
            NotifyPropertyChanged(nameof(Username), true);

            ValidatePasswords();
        }
    }

    public string? AdminEmailAddress
    {
        get { return _adminAddress; }
        set
        {
            _adminAddress = value;
            NotifyPropertyChanged(nameof(AdminEmailAddress), true);
            ValidateEmails();
        }

    }
    public string? AdminEmailAddressConfirm
    {
        get { return _adminAddressConfirm; }
        set
        {
            _adminAddressConfirm = value;
            NotifyPropertyChanged(nameof(AdminEmailAddressConfirm), true);
            ValidateEmails();
        }
    }

    public string? CurrentPassword
    {
        get { return _currentPassword; }
        set
        {
            _currentPassword = value;
            NotifyPropertyChanged(nameof(CurrentPassword), true);
            ValidatePasswords();

        }
    }

    public string? AdminPassword
    {
        get { return _adminPassword; }
        set
        {
            _adminPassword = value;
            NotifyPropertyChanged(nameof(AdminPassword), true);
            ValidatePasswords();
        }
    }

    public string? AdminPasswordConfirm
    {
        get { return _adminPasswordConfirm; }
        set
        {
            _adminPasswordConfirm = value;
            NotifyPropertyChanged(nameof(AdminPasswordConfirm), true);
            ValidatePasswords();
        }
    }

    /// <summary>
    /// Returns false with no message until the current, new and confirm passwords are all
    /// non-blank. The length rule runs after the match rule, so its message replaces the mismatch
    /// message when both fail: "abc" against "abd" shows only the 8-character message. The match
    /// test is ordinal and case-sensitive, and the flag is set only when neither rule produced a
    /// message.
    /// </summary>
    private bool ValidatePasswords()
    {
        _passwordSet = false;
        PasswordMessage = string.Empty;

        if (string.IsNullOrWhiteSpace(AdminPassword) || string.IsNullOrWhiteSpace(AdminPasswordConfirm) || string.IsNullOrWhiteSpace(CurrentPassword))
        {
            return _passwordSet;
        }

        if (!AdminPassword.Equals(AdminPasswordConfirm))
        {
            PasswordMessage = "The passwords do not match";
        }

        if (AdminPassword.Length < 8)
        {
            PasswordMessage = "Password should be at least 8 characters";
        }

        if(string.IsNullOrWhiteSpace(PasswordMessage))
        {
            _passwordSet = true;
        }

        return _passwordSet;
    }

    private bool ValidateEmails()
    {
        _emailSet = false;
        EmailMessage = string.Empty;

        if (string.IsNullOrWhiteSpace(_originalEmailAddress))
        {
            return false;
        }
        if (_originalEmailAddress.Equals(AdminEmailAddress, StringComparison.OrdinalIgnoreCase))
        {
            return _emailSet;
        }

        if (string.IsNullOrEmpty(AdminEmailAddress))
        {
            return _emailSet;
        }

        if (string.IsNullOrWhiteSpace(AdminEmailAddressConfirm))
        {
            EmailMessage = "Email address confirm field cannot be blank";
        }
        else if (!AdminEmailAddress.Equals(AdminEmailAddressConfirm))
        {
            EmailMessage = "The admin emails addresses do not match";
        }

        if (string.IsNullOrWhiteSpace(EmailMessage))
        {
            _emailSet = true;
        }

        return _emailSet;
    }


    public ICommand UpdateEmailAddressCommand
    {
        get
        {
            return new DelegateCommand(async () =>
            {
                try
                {
                    IsBusy = true;

                    using (var settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>())
                    {
                        // Only the new address is sent; the confirm field is checked locally and
                        // never stored.
                        await settingsRepo.UpdateAdminEmailAddressAsync(AdminEmailAddress);
                    }


                    IsBusy = false;
                    Status = "Email Address Updated";

                    _emailSet = false;

                    EmailMessage = string.Empty;
                    // Clearing the confirm field runs ValidateEmails through its setter, before
                    // the baseline below is moved.
                    AdminEmailAddressConfirm = string.Empty;
                    // Making the saved address the new baseline causes the next ValidateEmails to
                    // treat it as unchanged, which leaves the command disabled until the user
                    // edits the address again.
                    _originalEmailAddress = AdminEmailAddress;

                    ValidateEmails();

                }
                catch (Exception e)
                {
                    IsBusy = false;
                    NotifyErrorOccurred(e);
                }
            },
            () =>
            {
                return _emailSet;
            });
        }
    }

    public ICommand UpdatePasswordCommand
    {
        get
        {
            return new DelegateCommand(async () =>
            {
                try
                {
                    Status = string.Empty;
                    IsBusy = true;

                    using (var settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>())
                    {

                        // The current password is checked through the repository before anything
                        // is changed; on failure the command ends with a status message and leaves
                        // the fields as they are.
                        bool validCreds = await settingsRepo.ValidateCredentialsAsync(Username, CurrentPassword);

                        if (validCreds == false)
                        {
                            IsBusy = false;
                            Status = "Current password is invalid";
                            return;
                        }
                        // The ordinal comparison means that a new password differing only in case
                        // is still written; when the new and current passwords are identical,
                        // nothing is written, but the success path below still runs.
                        if (!CurrentPassword.Equals(AdminPassword, StringComparison.Ordinal))
                        {
                            await settingsRepo.SetPasswordAsync(AdminPassword);

                            var configHelper = ServiceHost.GetRequiredService<Velribex.DevOps.Local.IConfigurationHelper>();
                            var settings = configHelper.Settings;

                            // After the new password is set, the AdminPassword entry in the local
                            // configuration is blanked and written back through Update.
                            settings.AdminPassword = string.Empty;
                            configHelper.Update(settings);
                        }
                    }

                    // Raised with null event args whenever the current password was accepted,
                    // including the case where the password itself was unchanged.
                    OnClearPasswords(this, null);
                    Status = "Password updated";

                    IsBusy = false;
                }
                catch (Exception e)
                {
                    IsBusy = false;
                    NotifyErrorOccurred(e);
                }
            },
            () =>
            {
                return _passwordSet;
            });
        }
    }

    public ProfileEditorDialogViewModel()
    {
        Status = null;
    }

    /// <summary>
    /// Loads the username and the stored admin email; _originalEmailAddress is set before
    /// AdminEmailAddress so the validation run by its setter compares against the loaded value.
    /// </summary>
    public async Task LoadAsync()
    {
        try
        {
            IsBusy = true;

            using (var settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>())
            {
                var settings = await settingsRepo.FindAsync();

                // Setting Username also runs ValidatePasswords, which leaves the password flag
                // false while the password boxes are blank.
                Username = settings.Username;
                _originalEmailAddress = settings.AdminEmailAddress;
                AdminEmailAddress = settings.AdminEmailAddress;
            }

            IsBusy = false;
        }
        catch (Exception e)
        {
            IsBusy = false;
            NotifyErrorOccurred(e);
        }        
    }
}
