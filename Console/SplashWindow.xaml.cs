/*
 * Runs the startup checks on a background task once the window has loaded, then replaces itself
 * with the setup, login or main window. OnLoaded looks for a connection string, tests that the
 * server is reachable and checks that the database exists, and opens setup when any of these is
 * missing. Otherwise it configures the database and checks the version. When no admin password is
 * stored it opens setup with the connection settings hidden, and when one is stored it hands over
 * to TryLoginAsync. TryLoginAsync runs the licence check and then tries the remembered
 * credentials, falling back to the login window. Progress is shown through StatusText on the
 * shared view model.
 */
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Database;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using Console.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Console
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        private SplashViewModel _viewModel;

        /// <summary>
        /// The setter also assigns DataContext, so the bindings and OnLoaded, which casts
        /// DataContext back, see the same instance.
        /// </summary>
        public SplashViewModel ViewModel
        {
            get { return _viewModel; }
            set 
            { 
                _viewModel = value; 
                DataContext = _viewModel; 
            }
        }

        public SplashWindow()
        {
            InitializeComponent();
            ViewModel = new SplashViewModel();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The view model is read here on the UI thread and captured, and the background task
            // below then updates StatusText through that reference.
            var viewModel = (SplashViewModel)DataContext;

            Task.Run(async () =>
            {
                try
                {
                    viewModel.StatusText = "Loading...";
                    var helper = ServiceHost.GetRequiredService<IConfigurationHelper>();
                    if (!helper.HasConnectionString)
                    {
                        ShowSetupWindow();
                        return;
                    }
                    
                    // The factory and the context are disposed on every exit from this block,
                    // including the early returns to setup.
                    using (var dbFactory = ServiceHost.GetRequiredService<IDataContextFactory>())
                    using (var dataconnection = dbFactory.Context)
                    {
                        viewModel.StatusText = "Connecting...";
                        var status = await dataconnection.CanConnectToServerAsync();

                        if (!status)
                        {
                            ShowSetupWindow();
                            return;
                        }

                        var exists = await dataconnection.ExistsAsync();
                        if (!exists)
                        {
                            ShowSetupWindow();
                            return;
                        }

                        // This runs only after the server has answered and the database has been
                        // found.
                        await dataconnection.EnsureDatabaseConfiguredAsync();

                        using (var settingsHelper = ServiceHost.GetRequiredService<ISettingsRepository>())
                        {
                            await settingsHelper.CheckVersionAsync();
                            // A missing admin password marks a first run. The connection already
                            // works at this point, so setup opens without its connection settings.
                            var isFirstRun = !await settingsHelper.HasAdminPasswordAsync();

                            if (isFirstRun)
                            {
                                ShowSetupWindow(new SetupOptions
                                {
                                    HideConnectionSettings = true
                                });
                                return;
                            }

                            // The login step opens its own settings repository, separate from the
                            // one held by this block.
                            await TryLoginAsync();
                        }
                    }

                }
                catch (Exception x)
                {
                    // Any exception during startup shows its message and then shuts the
                    // application down on the UI thread.
                    System.Windows.MessageBox.Show(x.Message);
                    System.Mvvm.UI.InvokeOnUIThread(() => Application.Current.Shutdown());
                    return;
                }
            });
        }

        public async Task TryLoginAsync()
        {
            ViewModel.StatusText = "Checking Licence...";

            try
            {
                // The licence is validated only when the registration check returns true. Any
                // exception from either call is swallowed, so a failed licence check never stops
                // the credential step below.
                using (var settingsHelper = ServiceHost.GetRequiredService<ISettingsRepository>())
                {
                    if (await settingsHelper.CheckRegistrationAsync())
                    {
                        using (var licenceHelper = ServiceHost.GetRequiredService<ILicenceHelper>())
                        {
                            await licenceHelper.ValidateRegistrationAsync();
                        }
                    }
                }
            }
            catch (Exception)
            { }

            var helper = ServiceHost.GetRequiredService<IConfigurationHelper>();
            var settings = helper.Settings;

            // Automatic login needs the remember flag set and a non-blank stored username and
            // password. In every other case the login window opens.
            if (settings.AdminRemember && !string.IsNullOrWhiteSpace(settings.AdminUsername) && !string.IsNullOrWhiteSpace(settings.AdminPassword))
            {
                var validCredentials = await Helpers.PlatformHelper.ValidateCredentialsAsync(settings.AdminUsername, settings.AdminPassword, settings.AdminRemember);

                // Stored credentials that fail validation lead to the login window rather than an
                // error.
                if (!validCredentials)
                {
                    ShowLoginWindow();
                    return;
                }
                else
                {
                    ViewModel.StatusText = "Logging In...";
                    ShowMainWindow();
                    return;
                }
            }

            ShowLoginWindow();
            return;
        }

        /// <summary>
        /// A null options value gives the default setup. Callers run on the background task and WPF
        /// windows must be created on the UI thread, so the work is marshalled there, and the new
        /// window is shown before this one closes.
        /// </summary>
        public void ShowSetupWindow(SetupOptions options = null)
        {
            System.Mvvm.UI.InvokeOnUIThread(() =>
            {
                var window = new SetupWindow(options);
                window.Show();
                Close();
            });
        }

        public void ShowLoginWindow()
        {
            System.Mvvm.UI.InvokeOnUIThread(() =>
            {
                var window = new LoginWindow();
                window.Show();
                Close();
            });
        }

        public void ShowMainWindow()
        {
            System.Mvvm.UI.InvokeOnUIThread(() =>
            {
                var window = new MainWindow();
                window.Show();
                Close();
            });
        }
    }
}
