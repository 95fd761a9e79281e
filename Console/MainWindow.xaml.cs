/*
 * Hosts the organisation list and a content area that shows either a blank page or a single reused
 * OrganisationView for the selected organisation. The view's busy, syncing and deleted events feed
 * back into MainViewModel. Switching organisations while the view has unsaved changes needs
 * confirmation, and declining puts the earlier selection back. Logging out opens LoginWindow and
 * closes this one.
 */
using Console.ViewModels;
using System.Threading.Tasks;
using System;
using System.Windows;
using System.Windows.Controls;
using Velribex.DevOps.Logic;
using MahApps.Metro.Controls;
using System.Linq;
using Console.Pages.Organisation;
using Console.ViewModels.Organisation;
using System.Mvvm;

namespace Console;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : MetroWindow
{
    private MainViewModel _viewModel;
    private OrganisationView _orgView;

    #region Properties

    /// <summary>
    /// Created on first use and subscribed only once, so every later selection reuses the same view
    /// and its handlers are never attached twice.
    /// </summary>
    private OrganisationView OrgView
    {
        get
        {
            if (_orgView == null)
            {
                _orgView = new OrganisationView();
                _orgView.OnIsBusyChanged += OnIsBusyChanged;
                _orgView.OnDeleted += OnDeleted;
                _orgView.OnSyncingChanged += OnOrgSyncingChanged;
            }
            return _orgView;
        }
    }

    public MainViewModel ViewModel
    {
        get { return _viewModel; }
        set { _viewModel = value; DataContext = _viewModel; }
    }

    #endregion


    #region Constructor(s)
    public MainWindow()
    {
        InitializeComponent();
        ViewModel = new MainViewModel();
        ViewModel.OnLogoutCalled += OnLoggedOut;
    }

    private void OnLoggedOut(object sender, EventArgs e)
    {
        UI.InvokeOnUIThread(() =>
        {
            var mainWnd = new LoginWindow();
            mainWnd.Show();
            this.Close();
        });
    }

    #endregion

    #region Event Handlers

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The blank page shows at once while the list loads on the thread pool.
        ctnMain.Content = new Pages.Organisation.BlankOrganisationPage();
        _ = Task.Run(async () =>
        {
            if (!ViewModel.IsLoaded)
            {
                await ViewModel.LoadAsync();
                ViewModel.IsLoaded = true;
            }
        });
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var currentSelection = ViewModel.SelectedOrganisation;

        // No selection shows the blank page; the OrganisationView is kept for the next selection.
        if (currentSelection == null)
        {
            ctnMain.Content = new Pages.Organisation.BlankOrganisationPage();
        }
        else
        {
            await Task.Delay(200);

            // When the view already shows the selected organisation, nothing changes.
            if (ctnMain.Content is OrganisationView)
            {
                var currentView = (OrganisationView)ctnMain.Content;
                if (currentView.ViewModel.OrganisationId != ViewModel.SelectedOrganisation.OrganisationId)
                {
                    if (currentView.ViewModel.DataHasChanged)
                    {
                        if (await UI.ShowConfirmationDialogAsync("Confirmation Required", "The Organisation setup has been changed.  Do you want to continue without saving?"))
                        {
                            currentView.SetOrganisation(ViewModel.SelectedOrganisation.OrganisationId);
                            // SelectedIndex is set to the new organisation's position so the list
                            // and the view agree.
                            ViewModel.SelectedIndex = ViewModel.Organisations.IndexOf(ViewModel.SelectedOrganisation);
                        }
                        else
                        {
                            e.Handled = true;
                            // Declining puts back the organisation the view still shows. For
                            // example, if the view holds org A and B was picked, A is reselected;
                            // the SelectionChanged this raises then finds the view's id equal to
                            // the selection and does nothing.
                            var currentOrgMenuItem = ViewModel.Organisations.FirstOrDefault(x => x.OrganisationId.Equals(currentView.ViewModel.OrganisationId));
                            ViewModel.SelectedOrganisation = currentOrgMenuItem;
                        }
                    }
                    else
                    {
                        currentView.SetOrganisation(currentSelection.OrganisationId);
                    }
                }
            }
            else
            {
                // The first selection after the blank page swaps in the cached view before
                // pointing it at the organisation.
                var wnd = OrgView;
                ctnMain.Content = wnd;
                wnd.SetOrganisation(currentSelection.OrganisationId);
            }
        }       
    }

    private void OnIsBusyChanged(object sender, bool e)
    {
        Dispatcher.Invoke(() => ViewModel.IsBusy = e);
    }

    private void OnOrgSyncingChanged(object sender, bool e)
    {
        // Selection is disabled while the organisation syncs, so it can't be switched mid-sync.
        Dispatcher.Invoke(() => ViewModel.OrgSelectionEnabled = !e);
    }

    private void OnDeleted(object sender, EventArgs e)
    {
        // A deleted organisation makes the list reload from the view model.
        Dispatcher.Invoke<Task>(async () => await ViewModel.ReloadAsync());
    }

    #endregion
}
