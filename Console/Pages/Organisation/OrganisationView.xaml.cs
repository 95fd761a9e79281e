/*
 * Shows one organisation as a user control backed by OrganisationViewModel. The view model's busy,
 * deleted and syncing events are forwarded to the host as this control's own events.
 * SetOrganisation must be called to choose the organisation: it sets the id, then starts loading
 * on a pool thread without waiting. The name switches into edit mode on a double-click and leaves
 * it on Enter or when the box loses focus. The date picker uses the thread's UI culture.
 */
using Console.ViewModels.Organisation;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Console.Helpers;
using System.Threading;

namespace Console.Pages.Organisation
{
    /// <summary>
    /// Interaction logic for OrganisationView.xaml
    /// </summary>
    public partial class OrganisationView : UserControl
    {
        private OrganisationViewModel _viewModel;
        /// <summary>
        /// All three events start with empty handlers, so the forwarding methods can invoke them
        /// without null checks.
        /// </summary>
        public event EventHandler<bool> OnIsBusyChanged = (e, x) => { };
        public event EventHandler OnDeleted = (e, x) => { };
        public event EventHandler<bool> OnSyncingChanged = (e, x) => { };
        public OrganisationViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; DataContext = _viewModel; }
        }


        public OrganisationView()
        {
            InitializeComponent();
            ViewModel = new OrganisationViewModel();
            ViewModel.OnIsBusyChanged += OnIsBusyChangedHandler;
            ViewModel.OnDeleted += OnDeletedHandler;
            ViewModel.OnSyncing += OnSyncing;
            // Makes the date picker format dates using the UI culture of the thread that builds
            // the control.
            dtpStartFromPicker.Culture = Thread.CurrentThread.CurrentUICulture;
        }

        ~OrganisationView()
        {

        }

        private void OnIsBusyChangedHandler(object sender, bool e)
        {
            // The control replaces the view model as sender, so hosts see this view.
            OnIsBusyChanged.Invoke(this, e);
        }

        private void OnSyncing(object sender, bool e)
        {
            OnSyncingChanged.Invoke(this, e);
        }

        public void SetOrganisation(int organisationId)
        {
            ViewModel.OrganisationId = organisationId;
            // OrganisationId is set first so the load reads the new id. The method returns before
            // the data arrives, and busy events report progress.
            Task.Run(async () =>
            {
                await ViewModel.LoadAsync();
            });
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnDeletedHandler(object sender, EventArgs e)
        {
            // Unlike the other forwarders, this one passes the view model's sender and null event
            // args.
            OnDeleted.Invoke(sender, null);
        }


        private void OnHyperLinkClicked(object sender, RoutedEventArgs e)
        {

            // An empty or whitespace Url does nothing, so no empty address reaches OpenBrowser.
            if (!string.IsNullOrWhiteSpace(ViewModel.Url))
            {
                PlatformHelper.OpenBrowser(ViewModel.Url);
            }
        }

        /// <summary>
        /// Double click the org name to edit
        /// </summary>
        private void OnDoubleClickOrgName(object sender, MouseButtonEventArgs e)
        {
            ViewModel.EditingOrgName = true;
        }

        private void OnOrgNaneReturn(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Enter) || e.Key.Equals(Key.Return))
            {
                // Marking the key handled stops its routing past this handler.
                e.Handled = true;
                ViewModel.EditingOrgName = false;
            }
        }
        private void OnOrgNameLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus ends editing just as Enter does, so clicking elsewhere also leaves edit
            // mode.
            ViewModel.EditingOrgName = false;

        }
    }
}
