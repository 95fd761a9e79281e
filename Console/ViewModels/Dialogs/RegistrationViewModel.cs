/*
 * Drives product registration. It gathers licensee details, claims a serial number through the
 * licence helper, and then obtains the licence in one of three modes. Turning on any mode flag
 * clears the other two. Online mode downloads and applies the licence directly, email mode tells
 * the user to wait for a licence file, and file mode goes straight to choosing a .lic file; both
 * of the latter end in LoadLicenceFromFileAsync. Applying a licence posts a bus message, clears
 * IsBusy and completes the dialog with true. LoadAsync fills the form from stored settings without
 * changing the data-changed flag.
 */
using System;
using System.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;
using Console.Helpers;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using NorteNix.MessageBus;
using Microsoft.Win32;

namespace Console.ViewModels.Dialogs;

public class RegistrationViewModel : ViewModel
{
    private string? _firstName;
    public string? FirstName
    {
        get { return _firstName; }
        set
        {
            _firstName = value;
            NotifyPropertyChanged(nameof(FirstName), true);
        }
    }

    private string? _lastName;
    public string? LastName
    {
        get { return _lastName; }
        set
        {
            _lastName = value;
            NotifyPropertyChanged(nameof(LastName), true);
        }
    }

    private string? _email;
    public string? Email
    {
        get { return _email; }
        set
        {
            _email = value;
            NotifyPropertyChanged(nameof(Email), true);
        }
    }

    private string? _company;
    public string? Company
    {
        get { return _company; }
        set
        {
            _company = value;
            NotifyPropertyChanged(nameof(Company), true);
        }
    }

    private string? _serialNo;

    public string? SerialNo
    {
        get { return _serialNo; }
        set
        {
            _serialNo = value;
            NotifyPropertyChanged(nameof(SerialNo), true);
        }
    }

    private string? _statusText;

    public string? StatusText
    {
        get { return _statusText; }
        set
        {
            _statusText = value;
            NotifyPropertyChanged(nameof(StatusText), true);
        }
    }

    private bool _online;

    private bool viaFile;

    public bool ViaFile
    {
        get
        {
            return viaFile;
        }
        set
        {
            viaFile = value;

            // Turning file mode on clears Online through its setter but clears email mode through
            // its field, so no change notification is raised for ViaEmail here.
            if(viaFile)
            {
                Online = false;
                viaEmail = false;
            }

            NotifyPropertyChanged(nameof(ViaFile), true);
        }
    }

    private bool viaEmail;

    public bool ViaEmail
    {
        get
        {
            return viaEmail;
        }
        set
        {
            viaEmail = value;

            if (viaEmail)
            {
                Online = false;
                viaFile = false;
            }

            NotifyPropertyChanged(nameof(ViaEmail), true);
        }
    }


    public bool Online
    {
        get { return _online; }
        set
        {
            _online = value;
            NotifyPropertyChanged(nameof(Online), true);

            // Turning online mode on clears email mode through its property and file mode through
            // its field; the notification for Online is raised before either is cleared.
            if (_online)
            {
                ViaEmail = false;
                viaFile = false;
            }
        }
    }

    private string? _edition;

    private string? _serialToken;

    private string? _licenceToken;
    private string? _licence;


    public ICommand RegisterCommand
    {
        get
        {
            return new DelegateCommand(async () =>
            {
                try
                {
                    IsBusy = true;
                    StatusText = "Claiming Serial No....";

                    using (var licenceHelper = ServiceHost.GetRequiredService<ILicenceHelper>())
                    {

                        // First and last name are joined with a single space, so "Ann" and "Lee"
                        // become "Ann Lee".
                        var licenceeName = FirstName + " " + LastName;
                        // The serial number is claimed in every mode before any licence is
                        // fetched; the email-mode flag is passed along with the claim.
                        await licenceHelper.ClaimSerialNumberAsync(licenceeName, Email, SerialNo, Company, ViaEmail);

                        if (Online)
                        {
                            StatusText = "Downloading Licence....";
                            await licenceHelper.ClaimLicenceAsync();

                            StatusText = "Validating and Applying Licence....";
                            // Runs only after ClaimLicenceAsync returns without throwing; it ends
                            // the busy state and completes the dialog.
                            UpdateLicence();
                        }
                        else if (ViaEmail)
                        {
                            StatusText = "Waiting for Licence....";
                            await UI.ShowAlertAsync("Licence Request", "Your licence has been requested and will be sent to the registered email address.  Click 'OK' to continue and to load the licence file when you recieve it.");
                            // The file picker opens only after the user dismisses the alert.
                            await LoadLicenceFromFileAsync(licenceHelper);
                        }
                        else
                        {
                            await LoadLicenceFromFileAsync(licenceHelper);
                        }
                    }

                   

                }
                catch (Exception e)
                {
                    // A failure in the claim, the download or the validation clears the status and
                    // the busy state and reports the error, without completing the dialog.
                    StatusText = string.Empty;
                    IsBusy = false;
                    _edition = null;

                    NotifyErrorOccurred(e);
                }
            },
            () =>
            {
                if (string.IsNullOrWhiteSpace(FirstName) ||
                   string.IsNullOrWhiteSpace(LastName) ||
                   string.IsNullOrWhiteSpace(Email) ||
                   string.IsNullOrWhiteSpace(SerialNo))
                {
                    return false;
                }

                return true;
            });
        }
    }

    public ICommand BuyNowCommand
    {
        get
        {
            return new DelegateCommand(async () =>
            {
                try
                {
                    await Task.Delay(1);

                    
                    // Opens the purchase page in the browser, then resets the status and the busy
                    // state.
                    PlatformHelper.OpenBrowser("https://www.vendor.example/downloads");

                    StatusText = string.Empty;
                    IsBusy = false;
                    _edition = null;
                }
                catch (Exception e)
                {
                    StatusText = string.Empty;
                    IsBusy = false;
                    _edition = null;

                    NotifyErrorOccurred(e);
                }
            },
            () =>
            {
                return true;
            });
        }
    }

    public ICommand RequestFreeLicenceCommand
    {
        get
        {
            return new DelegateCommand(async () =>
            {
                try
                {
                    // Returns without any change if the user declines the confirmation.
                    if(!await UI.ShowConfirmationDialogAsync("Free Licence", "The RainyDay Backup free licence provides backup of a single DevOps organisation and can include upto 5 projects and 1 repository per repository.  \n Do you want to request a free licence?"))
                    {
                        return;
                    }

                    IsBusy = true;
                    StatusText = "Claiming Free Serial No....";

                    using (var licenceHelper = ServiceHost.GetRequiredService<ILicenceHelper>())
                    {

                        var licenceeName = FirstName + " " + LastName;
                        // SerialNo is passed as it is and may be empty, because this command's
                        // can-execute check does not require it.
                        await licenceHelper.ClaimFreeSerialNumberAsync(licenceeName, Email, SerialNo, Company);

                        await UI.ShowAlertAsync("Your free serial number has been requested", $"Please check your email and enter the serial number into the registration form to complete the registration.");

                    }

                    IsBusy = false;
                }
                catch (Exception e)
                {
                    StatusText = string.Empty;
                    IsBusy = false;
                    _edition = null;

                    NotifyErrorOccurred(e);
                }
            },
            () =>
            {
                // Unlike registration, this check needs only the name and email; the serial number
                // arrives later by email.
                if (string.IsNullOrWhiteSpace(FirstName) ||
                   string.IsNullOrWhiteSpace(LastName) ||
                   string.IsNullOrWhiteSpace(Email))
                {
                    return false;
                }

                return true;
            });
        }
    }

  
    public RegistrationViewModel()
    {
        // The form starts in online mode with no status text.
        StatusText = string.Empty;
        IsBusy = false;
        Online = true;
    }

    public async Task LoadAsync()
    {
        try
        {
            // Captured before the fields are filled and written back afterwards, so loading leaves
            // the data-changed flag as it was before the load; on a first load, when IsLoaded is
            // false, the flag ends up false.
            bool tempDataHasChanged = IsLoaded && DataHasChanged;

            IsBusy = true;

            using (var settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>())
            {
                var settings = await settingsRepo.FindAsync();

                SerialNo = settings.SerialNo;

                if (!string.IsNullOrWhiteSpace(settings.LicenceeName))
                {
                    // Only the first two parts returned by ToFirstLastName are used, and a missing
                    // part leaves its field unchanged.
                    var names = settings.LicenceeName.ToFirstLastName();

                    if(names.Length > 0)
                    {
                        FirstName = names[0];
                    }

                    if (names.Length > 1)
                    {
                        LastName = names[1];
                    }
                }

                Company = settings.LicenceeCompany;
                Email = settings.LicenceeEmailAddresss;
            }

            DataHasChanged = tempDataHasChanged;

            IsBusy = false;
        }
        catch (Exception e)
        {
            IsBusy = false;
            NotifyErrorOccurred(e);
        }

    }

    /// <summary>
    /// Does nothing if the picker is cancelled; otherwise ValidateLicenceFileAsync throws to the
    /// caller for a file it rejects, and UpdateLicence runs only after validation succeeds.
    /// </summary>
    public async Task LoadLicenceFromFileAsync(ILicenceHelper licenceHelper)
    {
        var dialog = new OpenFileDialog();
        dialog.Title = "Select the RainyDay Backup Licence file";
        dialog.Filter = "Licence File (*.lic) | *.lic";

        if (dialog.ShowDialog() == true)
        {
            StatusText = "Validating and Applying Licence....";

            await licenceHelper.ValidateLicenceFileAsync(dialog.FileName);

            UpdateLicence();
        }
    }

    private void UpdateLicence()
    {
        // Announces the applied licence on the message bus under a fixed key.
        MessageBus.Post("08B00C80-ED5F-42B2-BEA6-F306ECE88250");

        IsBusy = false;

        // Completes the dialog with a true result; every mode that applies a licence ends here.
        NotifyOnComplete(true);
    }
}
