/*
 * Runs the main console window: it checks the licence, loads the organisations into a menu list
 * and offers commands that open dialogs over the first open MetroWindow. The constructor
 * subscribes to three message bus topics. They trigger a full load, a load that never shows the
 * registration window, and an in-place update of one organisation. The licence edition found by
 * LoadAsync is shared state: it filters the repository query and decides whether adding or
 * importing is allowed. LoadAsync therefore has to run before the organisation list or those
 * limits mean anything. Most dialog commands use a close handler that removes itself, hides the
 * dialog and may then reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Console.Pages.Dialogs;
using Velribex.Common.Activation.BrineRel;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Extensions;
using Velribex.DevOps.Core.Helpers;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Logic.Models;
using NorteNix.MessageBus;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Mvvm;
using System.Mvvm.Ui;
using System.Mvvm.Ui.Wpf;
using System.ServiceProcess;
using System.Windows.Input;
using Console.ViewModels.Organisation;

namespace Console.ViewModels
{
    public partial class MainViewModel : ViewModel
    {
        /// <summary>
        /// Menu items built from repository entities; null until the first load or reload finishes.
        /// </summary>
        private List<OrganisationMenuItem> _organisations;
        private OrganisationMenuItem _selectedOrganisation;
        /// <summary>
        /// Starts at 0. Setting it to -1 through SelectedIndex happens when a looked-up item is
        /// missing, because List.IndexOf(null) returns -1.
        /// </summary>
        private int _selectedIndex = 0;
        private string serviceName = "RainyDay Backup Service";
        /// <summary>
        /// Starts true so the UI shows as registered until LoadAsync has checked the licence.
        /// </summary>
        private bool _registered = true;
        private bool orgSelectionEnabled = true;
        /// <summary>
        /// Set only from a licence check; Invalid after a failed check. ReloadAsync reuses it
        /// without checking again.
        /// </summary>
        private ProductEdition _licenceEdition;
        private string _licenceeName;

        /// <summary>
        /// Starts with an empty handler, so OnLogoutCalled(this, null) can be raised without a null
        /// check.
        /// </summary>
        public event EventHandler OnLogoutCalled = (e, x) => { };

        public string LicencedTooText
        {
            get
            {
                // Empty when unregistered, so no stale licensee name is shown.
                return _registered ? "Licenced to: " + _licenceeName : string.Empty;
            }
        }

        public string EditionText
        {
            get
            {
                // For example, registered with Professional gives "Edition: Professional";
                // unregistered gives "Unregistered" whatever the stored edition is.
                return _registered ? $"Edition: {_licenceEdition}" : "Unregistered";
            }
        }

        public bool Registered
        {
            get
            {
                return _registered;
            }

            set
            {
                _registered = value;
                // Raises change notifications for the three read-only properties that are computed
                // from this flag, because they have no setters of their own to do it.
                NotifyPropertiesChanged("Registered", "NotRegistered", "EditionText", "LicencedTooText");
            }
        }

        public bool NotRegistered
        {
            get
            {
                return !Registered;
            }
        }

        public List<OrganisationMenuItem> Organisations
        {
            get
            {
                return _organisations;
            }

            set
            {
                _organisations = value;
                NotifyPropertyChanged("Organisations");
            }
        }

        public OrganisationMenuItem SelectedOrganisation
        {
            get
            {
                return _selectedOrganisation;
            }

            set
            {
                _selectedOrganisation = value;
                NotifyPropertyChanged("SelectedOrganisation");
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }

            set
            {
                _selectedIndex = value;
                NotifyPropertyChanged("SelectedIndex");
            }
        }

        public MainViewModel()
        {
            // Topic for a full load that may show the registration window.
            MessageBus.Subscribe("08B00C80-ED5F-42B2-BEA6-F306ECE88250", async () =>
            {
                await LoadAsync();
            });

            // Same load, but passes true so an unregistered result never opens the registration
            // window.
            MessageBus.Subscribe("224C45F8-84BD-4819-ABFC-0B06E9FA8AA3", async () =>
            {
                await LoadAsync(true);
            });

            // Topic carrying one organisation whose name and enabled flag are patched into the
            // existing menu.
            MessageBus.Subscribe("E863AD6A-B010-4012-919B-B65F3C04FE9A", UpdateOrgs);
        }

        #region Commands

        public ICommand AddOrganisationCommand
        {
            get
            {
                // Each get builds a new command. Raising a change for this property therefore
                // makes the view fetch a new command and evaluate its can-execute again.
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        // First() throws if no MetroWindow is open; the catch below then reports
                        // it.
                        var curWindow = Application.Current.Windows.OfType<MetroWindow>().First();

                        var settingsDlg = new CreateOrganisationDialog();

                        EventHandler<bool> handler = null;
                        // The handler removes itself first so one close runs it only once, then
                        // hides the dialog before any reload.
                        handler = async (sender, result) =>
                        {
                            settingsDlg.OnClosed -= handler;

                            await DialogManager.HideMetroDialogAsync(curWindow, settingsDlg);

                            if (result)
                            {
                                //update organisations
                                if (settingsDlg.NewId > 0)
                                {
                                    await ReloadAsync();

                                    // If the reload did not return the new id, FirstOrDefault
                                    // gives null and IndexOf gives -1, which clears the selection.
                                    SelectedIndex = Organisations.IndexOf(Organisations.FirstOrDefault(x => x.OrganisationId.Equals(settingsDlg.NewId)));
                                }
                            }
                        };
                        settingsDlg.OnClosed += handler;
                        await DialogManager.ShowMetroDialogAsync(curWindow, settingsDlg);
                    }
                    catch(Exception ex)
                    {
                        NotifyErrorOccurred(ex);
                    }
                }, () =>
                {
                    if (!Registered)
                        return false;

                    // Limits by edition: Standard stays enabled while fewer than 2 organisations
                    // exist, Professional while fewer than 5, Free while fewer than 1. Any
                    // edition not listed falls to the default and is never limited. If the list
                    // has not been loaded yet, Count is null and the lifted comparison returns
                    // false, so the command stays disabled.
                    switch (_licenceEdition)
                    {
                        case ProductEdition.Free: return _organisations?.Count < Contants.FreeOrgLimit;
                        case ProductEdition.Standard: return _organisations?.Count < Contants.StandardOrgLimit;
                        case ProductEdition.Professional: return _organisations?.Count < Contants.ProfessionalOrgLimit;
                        case ProductEdition.Invalid: return false;
                        default: return true;
                    }
                });
            }
        }

        public ICommand EditProfileCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        // platformProvider is fetched but the dialog is shown on
                        // Application.Current's window instead.
                        var platformProvider = Services.Get<IWPFPlatformUIProvider>();

                        var curWindow = Application.Current.Windows.OfType<MetroWindow>().First();

                        var settingsDlg = new ProfileEditorDialog();

                        EventHandler<bool> handler = null;
                        handler = async (sender, result) =>
                        {
                            settingsDlg.OnClosed -= handler;

                            await DialogManager.HideMetroDialogAsync(curWindow, settingsDlg);
                        };
                        settingsDlg.OnClosed += handler;
                        await DialogManager.ShowMetroDialogAsync(curWindow, settingsDlg);
                    }
                    catch(Exception ex)
                    {
                        NotifyErrorOccurred(ex);
                    }
                });
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        await ReloadAsync();
                    }
                    catch (Exception ex)
                    {
                        NotifyErrorOccurred(ex);
                    }
                });
            }
        }

        public ICommand ConfigureCommand
        {
            get
            {
                // Unlike most commands this one has no outer try, so an exception while opening
                // the dialog is not passed to NotifyErrorOccurred.
                return new DelegateCommand(async () =>
                {
                    var platformProvider = Services.Get<IWPFPlatformUIProvider>();

                    var curWindow = Application.Current.Windows.OfType<MetroWindow>().First();

                    var settingsDlg = new SettingsDialog();

                    EventHandler<bool> handler = null;
                    handler = async (sender, dialogResult) =>
                    {
                        settingsDlg.OnClosed -= handler;

                        await DialogManager.HideMetroDialogAsync(curWindow, settingsDlg);

                        if (dialogResult)
                        {
                            try
                            {
                                // Settings may change the licence, so this does a full load rather
                                // than a plain reload; false lets the registration window open
                                // again.
                                await LoadAsync(false);

                                // Forces the add command to be fetched again, so its edition limit
                                // is checked against the edition just loaded.
                                NotifyPropertyChanged("AddOrganisationCommand");
                            }
                            catch (Exception)
                            {
                                // On failure the view model falls back to unregistered with an
                                // Invalid edition, which disables adding and importing.
                                Registered = false;
                                _licenceEdition = ProductEdition.Invalid;
                            }
                        }
                    };
                    settingsDlg.OnClosed += handler;
                    await DialogManager.ShowMetroDialogAsync(curWindow, settingsDlg);
                });
            }
        }

        public ICommand LogoutCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        // Nothing changes unless the user confirms.
                        if (await UI.ShowConfirmationDialogAsync("Confirmation Required", "Are you sure you want to log out?"))
                        {
                            var configHelper = ServiceHost.GetRequiredService<IConfigurationHelper>();

                            var settings = configHelper.Settings;

                            // Clears the stored admin password and remember flag and writes them
                            // back before raising the logout event, so a later start does not sign
                            // in automatically.
                            settings.AdminPassword = string.Empty;
                            settings.AdminRemember = false;

                            configHelper.Update(settings);

                            OnLogoutCalled(this, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        NotifyErrorOccurred(ex);
                    }
                });
            }
        }

        public ICommand ViewLogCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        // Non-modal: Show returns at once and the log window stays open beside the
                        // owner it is given.
                        Window newWindow = new LogViewerWindow();

                        var owner = Application.Current.Windows.OfType<MetroWindow>().First();

                        newWindow.Owner = owner;

                        newWindow.Show();
                    }
                    catch(Exception ex)
                    {
                        NotifyErrorOccurred(ex);
                    }
                });
            }
        }

        public ICommand ViewBackupLogCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // No try here either: failures while opening the backup log viewer are not
                    // reported through NotifyErrorOccurred.
                    var platformProvider = Services.Get<IWPFPlatformUIProvider>();

                    var curWindow = Application.Current.Windows.OfType<MetroWindow>().First();

                    var settingsDlg = new BackupLogViewer();

                    EventHandler<bool> handler = null;
                    handler = async (sender, e) =>
                    {
                        settingsDlg.OnClosed -= handler;

                        await DialogManager.HideMetroDialogAsync(curWindow, settingsDlg);
                    };
                    settingsDlg.OnClosed += handler;
                    await DialogManager.ShowMetroDialogAsync(curWindow, settingsDlg);
                });
            }
        }

        public ICommand ViewAboutScreenCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        var platformProvider = Services.Get<IWPFPlatformUIProvider>();

                        var curWindow = Application.Current.Windows.OfType<MetroWindow>().First();

                        var settingsDlg = new AboutDialog();

                        EventHandler<bool> handler = null;
                        handler = async (sender, e) =>
                        {
                            settingsDlg.OnClosed -= handler;

                            await DialogManager.HideMetroDialogAsync(curWindow, settingsDlg);
                        };
                        settingsDlg.OnClosed += handler;
                        await DialogManager.ShowMetroDialogAsync(curWindow, settingsDlg);
                    }
                    catch (Exception ex)
                    {
                        NotifyErrorOccurred(ex);
                    }
                });
            }
        }

        public bool ShowServiceEditorButton
        {
            get
            {
                // The editor button is shown only when a non-blank editor path is present.
                return !string.IsNullOrWhiteSpace(_serviceEditorPath);
            }
        }

        public bool OrgSelectionEnabled
        {
            get
            {
                return orgSelectionEnabled;
            }
            set
            {
                orgSelectionEnabled = value;
                NotifyPropertyChanged("OrgSelectionEnabled");
            }
        }

        public ICommand ImportConnectionsCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        var platformProvider = Services.Get<IWPFPlatformUIProvider>();

                        var curWindow = Application.Current.Windows.OfType<MetroWindow>().First();

                        var importDialog = new ConnectionsImportDialog();

                        EventHandler<bool> handler = null;
                        handler = async (sender, result) =>
                        {
                            importDialog.OnClosed -= handler;

                            await DialogManager.HideMetroDialogAsync(curWindow, importDialog);

                            if (result)
                            {
                                //update organisations

                                await ReloadAsync();

                                // Selects the first organisation after an import, when the reload
                                // found any. This handler runs after the command has returned, so
                                // the outer catch does not cover it.
                                var toSelect = Organisations?.FirstOrDefault();

                                if (toSelect != null)
                                    SelectedIndex = Organisations.IndexOf(toSelect);
                            }
                        };
                        importDialog.OnClosed += handler;
                        await DialogManager.ShowMetroDialogAsync(curWindow, importDialog);
                    }
                    catch(Exception ex)
                    {
                        NotifyErrorOccurred(ex);
                    }
                }, () =>
                {
                    // Applies the same registration and edition limits as the add command, since
                    // an import also adds organisations.
                    if (!Registered)
                        return false;

                    switch (_licenceEdition)
                    {
                        case ProductEdition.Free: return _organisations?.Count < Contants.FreeOrgLimit;
                        case ProductEdition.Standard: return _organisations?.Count < Contants.StandardOrgLimit;
                        case ProductEdition.Professional: return _organisations?.Count < Contants.ProfessionalOrgLimit;
                        case ProductEdition.Invalid: return false;
                        default: return true;
                    }
                });
            }
        }

        private string _serviceEditorPath = string.Empty;

        public ICommand LaunchServiceEditorCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Starts the process at the path as given; a blank or missing path makes
                    // Process.Start throw, and nothing here catches it.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_serviceEditorPath));
                });
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reloads only the organisation list, filtered by the edition already known, without
        /// checking the licence again or doing the service check.
        /// </summary>
        public async Task ReloadAsync()
        {
            try
            {
                // The selection is cleared before the list is replaced so it does not point at an
                // item from the old list.
                IsBusy = true;

                SelectedOrganisation = null;

                // The repository is disposable and is used for this one query only.
                using (var orgRepo = ServiceHost.GetRequiredService<IOrganisationRepository>())
                {
                    Organisations = BuildOrgansiationMenu(await orgRepo.FindAsync(_licenceEdition));
                }

                // IsBusy is reset on both the success and the failure path so the busy state
                // cannot stay on after an exception.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;

                NotifyErrorOccurred(ex);
            }
        }

        /// <summary>
        /// Full load: validates the licence, then loads organisations filtered by the edition just
        /// found, then checks the service and starts the updater. The licence step must come first,
        /// because FindAsync and the command limits both read _licenceEdition.
        /// </summary>
        public async Task LoadAsync(bool dontShowRegistration = false)
        {
            try
            {
                // As in ReloadAsync, all failures are caught below, so callers awaiting this never
                // see an exception.
                IsBusy = true;

                SelectedOrganisation = null;

                using (var licenceHelper = ServiceHost.GetRequiredService<ILicenceHelper>())
                {
                    LicenceCheckResult result = await licenceHelper.ValidateRegistrationAsync();

                    // Any result other than Valid resets the edition to Invalid and the licensee
                    // to empty. This keeps EditionText and the command limits consistent with
                    // Registered.
                    if (result.Valid == ValidationResult.Valid)
                    {
                        Registered = true;

                        _licenceEdition = result.Details.Edition;
                        _licenceeName = result.Details.Licencee;
                    }
                    else
                    {
                        Registered = false;

                        _licenceEdition = ProductEdition.Invalid;
                        _licenceeName = string.Empty;
                    }

                    if (!Registered && !dontShowRegistration)
                    {
                        // Opens the registration window unless the caller asked to suppress it;
                        // that window runs this load again after a successful registration.
                        ShowRegistrationWindow();
                    }

                    // Re-fetching the add command refreshes its enabled state for the new edition.
                    NotifyPropertyChanged("AddOrganisationCommand");

                    NotifyPropertiesChanged("LicencedTooText", "EditionText", "Registered");
                }

                using (var orgRepo = ServiceHost.GetRequiredService<IOrganisationRepository>())
                {
                    // Queries with the edition set just above; an Invalid edition is still passed
                    // to FindAsync.
                    Organisations = BuildOrgansiationMenu(await orgRepo.FindAsync(_licenceEdition));
                }

                // Runs after the organisations are loaded, so the list is populated even if the
                // service check is slow.
                await CheckServiceAsync();

                // The update check runs on a worker thread and is skipped when
                // StoreControl.FromStore is set.
                await Task.Run(() =>
                {
                    if (!StoreControl.FromStore)
                    {
                        AutoUpdaterDotNET.AutoUpdater.AppTitle = "RainyDay Backup Desktop";
                        AutoUpdaterDotNET.AutoUpdater.Start("https://updates.example/updates/rdb?component=desktop");
                    }
                });

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;

                NotifyErrorOccurred(ex);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Keeps the repository order and copies each entity's id, name, type, last backup time,
        /// status and enabled flag. A null list makes Select throw, which the caller's catch
        /// reports.
        /// </summary>
        private List<OrganisationMenuItem> BuildOrgansiationMenu(List<Velribex.DevOps.Entities.Organisation> organisations)
        {
            return organisations.Select(x => new OrganisationMenuItem
            {
                OrganisationId = x.Id,
                Name = x.Name,
                OrganisationType = x.OrganisationType,
                LastBackedUp = x.LastBackedUp,
                Status = x.BackupStatus,
                IsEnabled = x.Enabled,
            }).ToList();
        }

        private void ShowRegistrationWindow()
        {
            // Queues the work and returns at once, so LoadAsync goes on loading organisations
            // while the window opens on the UI thread.
            Task.Run(() =>
            {
                UI.InvokeOnUIThread(async () =>
                {
                    var platformProvider = Services.Get<IWPFPlatformUIProvider>();

                    var owner = (((App)platformProvider.CurrentApplication).Windows.OfType<MetroWindow>().First());

                    Window newWindow = new RegistrationWindow();

                    newWindow.Owner = owner;

                    // ShowDialog blocks this UI-thread callback until the registration window
                    // closes.
                    bool? result = newWindow.ShowDialog();

                    if (result.Value)
                    {
                        // A successful registration starts a full load again with the window
                        // allowed. If the licence is still not valid, the window opens again.
                        await LoadAsync();
                    }
                });
            });
        }

        /// <summary>
        /// Only the first item of the message is used, and only when it is an organisation; other
        /// payloads are ignored.
        /// </summary>
        private void UpdateOrgs(object[] data)
        {
            if (data != null && data.Any())
            {
                var obj = data[0];

                // Organisations may still be null if this message arrives before the first load
                // finishes; nothing is updated then.
                if (obj is Velribex.DevOps.Entities.Organisation organisation)
                {
                    var menu = Organisations?.FirstOrDefault(x => x.OrganisationId.Equals(organisation.Id));

                    if (menu != null)
                    {
                        // Updates the existing menu item in place instead of replacing the list.
                        // The selection and index stay as they are, and the view updates only if
                        // OrganisationMenuItem raises its own change notifications.
                        menu.Name = organisation.Name;
                        menu.IsEnabled = organisation.Enabled;
                    }
                }
            }
        }

        private bool IsRainyDayService(ServiceController x)
        {
            // Matches a service controller by its service name against serviceName, ignoring case.
            return x.ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
