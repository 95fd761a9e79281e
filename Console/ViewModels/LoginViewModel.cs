/*
 * Holds the login form state, prefilled from the stored admin settings, and checks it through the
 * platform credential helper. LoginAsync sets PasswordMessage on failure and signals completion on
 * success. LoginCommand wraps LoginAsync with error handling and is enabled only when both the
 * username and the password are non-blank. ShowConnectionWizardCommand asks for confirmation,
 * resets the stored configuration and then raises OnRequestShowConnectionWizard.
 */
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using System;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Console.ViewModels
{
    public class LoginViewModel : System.Mvvm.ViewModel
    {
        private string _username;
        private string _password;
        private bool _rememberCredentials;
        private string _passwordMessage;

        public string Username
        {
            get { return _username; }
            set 
            { 
                _username = value; 
                NotifyPropertyChanged(nameof(Username)); 
            }
        }

        public string Password
        {
            get { return _password; }
            set 
            {
                _password = value;
                NotifyPropertyChanged(nameof(Password));
            }
        }

        public bool RememberCredentials
        {
            get { return _rememberCredentials; }
            set 
            { 
                _rememberCredentials = value;
                NotifyPropertyChanged(nameof(RememberCredentials));
            }
        }

        public string PasswordMessage
        {
            get { return _passwordMessage; }
            set 
            { 
                _passwordMessage = value; 
                // ShowPasswordMessage is derived from this value, so both names are notified.
                NotifyPropertiesChanged(nameof(PasswordMessage), nameof(ShowPasswordMessage));
            }
        }

        public bool ShowPasswordMessage
        {
            get { return !string.IsNullOrWhiteSpace(PasswordMessage); }
        }

        public LoginViewModel()
        {
            // The fields start from the saved settings, including the remembered password and the
            // remember flag.
            var settings = ServiceHost.GetRequiredService<IConfigurationHelper>().Settings;

            Username = settings.AdminUsername;
            Password = settings.AdminPassword;
            RememberCredentials = settings.AdminRemember;
        }

        public ICommand LoginCommand
        {
            get 
            {
                return new System.Mvvm.DelegateCommand(async () =>
                {
                    try
                    {
                        await LoginAsync();
                    }
                    catch (Exception x)
                    {
                        // When validation throws, LoginAsync leaves IsBusy set, so it is cleared
                        // here.
                        IsBusy = false;
                        NotifyErrorOccurred(x);
                    }
                },
                obj =>
                {
                    // The command is disabled while either field is null, empty or whitespace.
                    return !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password);
                });
            }
        }

        /// <summary>
        /// The empty delegate lets the event be raised when nothing has subscribed, without a null
        /// check.
        /// </summary>
        public event EventHandler OnRequestShowConnectionWizard = delegate { };

        public ICommand ShowConnectionWizardCommand
        {
            get
            {
                return new System.Mvvm.DelegateCommand(async () =>
                {
                    try
                    {
                        var confirm = await System.Mvvm.UI.ShowConfirmationDialogAsync("Confirmation Required", "Starting the connection wizard will delete the existing connection details.  Do you want to continue?");

                        if (!confirm)
                        {
                            return;
                        }

                        var configHelper = ServiceHost.GetRequiredService<IConfigurationHelper>();
                        // The configuration is reset before the event is raised, so any handler
                        // sees the cleared connection details.
                        configHelper.Reset();

                        OnRequestShowConnectionWizard(this, null);
                    }
                    catch (Exception x)
                    {
                        NotifyErrorOccurred(x);
                    }
                });
            }
        }

        /// <summary>
        /// This does nothing when either field is blank. Unlike LoginCommand it has no catch, so
        /// exceptions reach the caller.
        /// </summary>
        public async Task TryLoginAsync()
        {
            if (!string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password))
            {
                await LoginAsync();
            }
        }

        public async Task LoginAsync()
        {
            IsBusy = true;
            // RememberCredentials is passed along with the credentials. The splash screen calls
            // the same helper with the stored settings.
            var result = await Helpers.PlatformHelper.ValidateCredentialsAsync(Username, Password, RememberCredentials);
            // An empty message hides the message area, because ShowPasswordMessage becomes false.
            PasswordMessage = result ? string.Empty : "Your username password or are invalid";
            if (result)
            {
                // Completion is signalled only on success. A failure leaves the view open showing
                // the message.
                NotifyOnComplete(true);
            }
            IsBusy = false;
        }
    }
}
