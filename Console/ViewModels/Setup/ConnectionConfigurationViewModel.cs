/*
 * Drives the connection page of the setup wizard: it edits the local database settings in place,
 * tests the connection, can create the database, and saves the settings once a usable database is
 * reached. Two flags, _serverExists and _databaseExists, carry the test result between the
 * commands. Test is available until a server is reached, and Create only while the server is
 * reached and the database is missing. Edits to the server, database, credentials or connection
 * type go through UpdateButtons, which clears both flags so the user must test again. Results are
 * reported through ConnectionStatusMessage and by moving the wizard to its Page or Complete stage.
 */
using Velribex.DevOps.Local;
using Velribex.DevOps.Local.Enums;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using NorteNix.WizardControl;
using NorteNix.WizardControl.Core;
using System;
using System.Collections.Generic;
using System.Mvvm;
using System.Windows;
using System.Windows.Input;

namespace Console.ViewModels.Setup
{
    public class ConnectionConfigurationViewModel : ViewModel
    {
        private IEnumerable<ConnectionTypeItem> _connectionTypes;
        /// <summary>
        /// Taken from IConfigurationHelper.Settings in the constructor. All connection properties
        /// read and write this object directly, and it is what gets passed to BuildContext and to
        /// Update.
        /// </summary>
        private LocalSettings _settings;
        /// <summary>
        /// Set by a successful test or create and cleared by UpdateButtons; together they decide
        /// which of TestCommand and CreateCommand can run.
        /// </summary>
        private bool _serverExists, _databaseExists;
        private string _connectionMessage;
        private IWizardControl _wizardControl;
        private WizardPageConfiguration? _pageConfig;
        /// <summary>
        /// Lets the page-shown handler enable Next only the first time the page appears.
        /// </summary>
        private bool _initialized;

        public WizardPageConfiguration PageConfig
        {
            get
            {
                if (_pageConfig == null)
                {
                    _pageConfig = new WizardPageConfiguration()
                    {
                        Title = "Connection Settings",
                        OnPageShownHandler = (IWizardControl wizard) =>
                        {
                            if (!_initialized)
                            {
                                _initialized = true;
                                wizard.UpdateButtonVisibility(WizardButtonVisibility.Enable, WizardButtons.Next);
                            }
                        }
                    };
                }


                return _pageConfig;
            }
        }


        /// <summary>
        /// Turning trusted connection on also blanks Username and Password through their setters,
        /// which clear the test flags in turn; turning it off resets nothing.
        /// </summary>
        public bool TrustedConnection
        {
            get => _settings.TrustedConnection;
            set
            {
                _settings.TrustedConnection = value;

                NotifyPropertiesChanged(nameof(TrustedConnection), nameof(UsernameAndPasswordEnabled));

                if (value)
                {
                    Username = Password = string.Empty;
                }
            }
        }

        public string Database
        {
            get => _settings.Database;
            set
            {
                _settings.Database = value;

                NotifyPropertiesChanged(nameof(Database));

                UpdateButtons();
            }
        }

        /// <summary>
        /// Besides resetting the test flags, reruns the Server validator registered in the
        /// constructor and refreshes the LocalDB warning.
        /// </summary>
        public string Server
        {
            get => _settings.Server;
            set
            {
                _settings.Server = value;

                NotifyPropertiesChanged(nameof(Server), nameof(ShowLocalDbWarning));

                UpdateButtons();

                ValidateProperty(nameof(Server));
            }
        }

        public string Username
        {
            get => _settings.Username;
            set
            {
                _settings.Username = value;

                NotifyPropertyChanged(nameof(Username));

                UpdateButtons();
            }
        }

        public string Password
        {
            get => _settings.Password;
            set
            {
                _settings.Password = value;

                NotifyPropertyChanged(nameof(Password));

                UpdateButtons();
            }
        }

        public IEnumerable<ConnectionTypeItem> ConnectionTypes
        {
            get => _connectionTypes;
            set
            {
                _connectionTypes = value;

                NotifyPropertyChanged(nameof(ConnectionTypes));
            }
        }

        /// <summary>
        /// The connection type affects the LocalDB warning, the trusted-connection option and the
        /// credential fields, so all of them are renotified.
        /// </summary>
        public ConnectionType SelectedConnectionType
        {
            get => _settings.ConnectionType;
            set
            {
                _settings.ConnectionType = value;

                NotifyPropertiesChanged(nameof(SelectedConnectionType), nameof(ShowLocalDbWarning), nameof(ShowTrustedConnection), nameof(UsernameAndPasswordEnabled));

                UpdateButtons();
            }
        }

        public string ConnectionStatusMessage
        {
            get => _connectionMessage;
            set
            {
                _connectionMessage = value;

                NotifyPropertiesChanged(nameof(ConnectionStatusMessage), nameof(ShowConnectionStatusMessage));
            }
        }
        public bool ShowConnectionStatusMessage => !string.IsNullOrWhiteSpace(ConnectionStatusMessage);


        public bool UsernameAndPasswordEnabled => !TrustedConnection;

        /// <summary>
        /// Hidden only when the selected type is Sqlite.
        /// </summary>
        public bool ShowTrustedConnection => SelectedConnectionType != ConnectionType.Sqlite;

        /// <summary>
        /// True only for Microsoft SQL Server when the server name contains "localdb" in any case,
        /// for example "(LocalDB)\MSSQLLocalDB".
        /// </summary>
        public bool ShowLocalDbWarning
        {
            get
            {
                if (SelectedConnectionType == ConnectionType.Microsoft_Sql_Server && !string.IsNullOrWhiteSpace(Server) && Server.Contains("localdb", StringComparison.OrdinalIgnoreCase))
                    return true;

                return false;
            }
        }

        public ICommand TestCommand
        {
            get
            {
                // Every read of TestCommand returns a new command. Renotifying TestCommand and
                // CreateCommand after the flags change lets bindings pick up fresh commands.
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        IsBusy = true;
                        ConnectionStatusMessage = "Connecting...";

                        // The stored admin login fields are cleared before the test, so settings
                        // saved after a successful test carry no remembered admin credentials.
                        _settings.AdminRemember = false;
                        _settings.AdminUsername = string.Empty;
                        _settings.AdminPassword = string.Empty;

                        using (Velribex.DevOps.Database.IDataContextFactory dbFactory = ServiceHost.GetRequiredService<Velribex.DevOps.Database.IDataContextFactory>())
                        {
                            using (Velribex.DevOps.Database.IDataContext dataConnection = dbFactory.BuildContext(_settings))
                            {
                                bool serverExists = await dataConnection.CanConnectToServerAsync();

                                // Reaching the server sets _serverExists, which disables Test and,
                                // while the database is missing, lets Create run.
                                if (serverExists)
                                {
                                    _serverExists = true;
                                    bool databaseExists = await dataConnection.ExistsAsync();

                                    // A missing database keeps the wizard at its Page stage; the
                                    // user continues with CreateCommand.
                                    if (!databaseExists)
                                    {
                                        ConnectionStatusMessage = "Connection to the server was established but the database doesn't exist.  Click 'Create' to build it";
                                        _wizardControl.UpdateStage(WizardStage.Page);
                                    }
                                    else
                                    {
                                        _databaseExists = true;

                                        // EnsureDatabaseConfiguredAsync runs on the existing
                                        // database. The settings are then saved, and the
                                        // repository checks the version and whether an admin
                                        // password is stored.
                                        await dataConnection.EnsureDatabaseConfiguredAsync();
                                        ConnectionStatusMessage = string.Empty;

                                        NotifyPropertiesChanged(nameof(TestCommand), nameof(CreateCommand), nameof(ShowConnectionStatusMessage));

                                        _wizardControl.UpdateButtonVisibility(WizardButtonVisibility.Disable, WizardButtons.Next);

                                        //save our connection settings
                                        ServiceHost.GetRequiredService<IConfigurationHelper>().Update(_settings);


                                        using (ISettingsRepository settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>())
                                        {
                                            await settingsRepo.CheckVersionAsync();

                                            bool containsAdminAuth = await settingsRepo.HasAdminPasswordAsync();

                                            // If an admin password is already stored, the wizard
                                            // moves to Complete; if not, it stays at the Page
                                            // stage.
                                            if (containsAdminAuth)
                                            {
                                                ConnectionStatusMessage = "Connection to the server was established and the admin user is already configured on the database.   Click 'Finish' to move to the login screen";
                                                _wizardControl.UpdateStage(WizardStage.Complete);
                                            }
                                            else
                                            {
                                                ConnectionStatusMessage = "Connection to the server was established. An exisiting unconfigured database was found. Click 'Next' to configure the admin user";
                                                _wizardControl.UpdateStage(WizardStage.Page);
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    ConnectionStatusMessage = "Unable to connect to the specified server";
                                    _wizardControl.UpdateStage(WizardStage.Page);
                                }

                                // Runs after every branch that did not throw, so the status text
                                // and both commands are refreshed whatever the test found.
                                NotifyPropertiesChanged(nameof(TestCommand), nameof(CreateCommand), nameof(ConnectionStatusMessage));
                            } // using dbcontext
                        } // using Idatabasecontexfactory

                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        // On failure the wizard buttons are set with Hidden and None, Finish and
                        // Back are disabled, and the exception goes to NotifyErrorOccurred.
                        _wizardControl.UpdateButtonVisibility(WizardButtonVisibility.Hidden, WizardButtons.None);
                        _wizardControl.UpdateButtonVisibility(WizardButtonVisibility.Disable, WizardButtons.Finish, WizardButtons.Back);

                        IsBusy = false;

                        NotifyErrorOccurred(ex);
                    }



                },
                (obj) =>
                {
                    // Requires a server and a database, plus either a trusted connection or both
                    // username and password. Server names starting with "." or "localhost" (any
                    // case) are refused here for every connection type, while the validator checks
                    // only SQL Server. For example, ".\SQLEXPRESS" or "LocalHost\Dev" keep Test
                    // disabled. Once a server has been reached, !_serverExists keeps Test disabled
                    // until an edit resets the flags.
                    if (!string.IsNullOrWhiteSpace(Server) && !string.IsNullOrWhiteSpace(Database))
                    {
                        if (TrustedConnection || (!string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password)))
                        {
                            if (Server.StartsWith("."))
                            {
                                return false;
                            }

                            if (Server.StartsWith("localhost", StringComparison.OrdinalIgnoreCase))
                            {
                                return false;
                            }

                            return !_serverExists;
                        }
                    }

                    return false;
                });
            }
        }

        public ICommand CreateCommand
        {
            get
            {
                // Create repeats the server and existence checks against the current settings
                // before configuring anything.
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        IsBusy = true;

                        using (Velribex.DevOps.Database.IDataContextFactory dbFactory = ServiceHost.GetRequiredService<Velribex.DevOps.Database.IDataContextFactory>())
                        {
                            using (Velribex.DevOps.Database.IDataContext dataConnection = dbFactory.BuildContext(_settings))
                            {
                                ConnectionStatusMessage = "Creating Database...";
                                bool serverExists = await dataConnection.CanConnectToServerAsync();

                                if (serverExists)
                                {
                                    bool databaseExists = await dataConnection.ExistsAsync();
                  
                                    // Only a missing database is configured and saved. If the
                                    // database exists by now, the message says so and the flags
                                    // stay as they were.
                                    if (!databaseExists)
                                    {
                                        await dataConnection.EnsureDatabaseConfiguredAsync();
                                        ConnectionStatusMessage = string.Empty;
                                        _databaseExists = true;
                                        // A new database has no admin user yet, so Next leads to
                                        // the admin page.
                                        _wizardControl.UpdateButtonVisibility(WizardButtonVisibility.Enable, WizardButtons.Next);

                                        NotifyPropertiesChanged(nameof(TestCommand), nameof(CreateCommand), nameof(ShowConnectionStatusMessage));

                                        //save our connection settings
                                        ServiceHost.GetRequiredService<IConfigurationHelper>().Update(_settings);

                                    }
                                    else
                                        ConnectionStatusMessage = "Database already exists";
                                }
                            }
                        }

                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        NotifyErrorOccurred(ex);
                    }
                },
                (obj) => _serverExists && !_databaseExists);
            }
        }

        /// <summary>
        /// Sets nothing; _settings and the wizard are assigned only by the other constructor.
        /// </summary>
        public ConnectionConfigurationViewModel() { }

        public ConnectionConfigurationViewModel(IWizardControl wizardControl)
        {
            _wizardControl = wizardControl;

            IConfigurationHelper configurationHelper = ServiceHost.GetRequiredService<IConfigurationHelper>();

            // Reassigning the stored connection type through its setter raises the notifications
            // for the dependent properties and resets the test flags.
            _settings = configurationHelper.Settings;
            ConnectionTypes = ConnectionTypeItem.Defaults;
            SelectedConnectionType = _settings.ConnectionType;

            wizardControl.UpdateButtonVisibility(WizardButtonVisibility.Enable, WizardButtons.Next, WizardButtons.Cancel);

            // Registered for Server and run by ValidateProperty in the Server setter. It fails
            // only for SQL Server when the name starts with "localhost" (any case) or ".", and it
            // passes for blank names.
            AddValidator(nameof(Server), "You cannot use . or localhost for the SQL Server instance name.  Use the full name instead", () =>
            {
                if (!string.IsNullOrWhiteSpace(Server))
                {
                    if (SelectedConnectionType == ConnectionType.Microsoft_Sql_Server)
                    {
                        if (Server.StartsWith("localhost", StringComparison.OrdinalIgnoreCase))
                            return false;
                        if (Server.StartsWith("."))
                            return false;
                    }
                }

                return true;
            });

        }

        /// <summary>
        /// An earlier test or create result no longer matches the edited settings, so both flags go
        /// back to false. Test can then run again once its input checks pass, and Create stays
        /// unavailable.
        /// </summary>
        private void UpdateButtons()
        {
            _serverExists = false;
            _databaseExists = false;

            NotifyPropertiesChanged(nameof(TestCommand), nameof(CreateCommand), nameof(ShowConnectionStatusMessage));
        }
    }
}
