/*
 * Hosts the organisation-creation view model in a MahApps dialog. The PasswordBox text is copied
 * into the view model by hand. When the view model reports a created organisation, its id is
 * stored in NewId and the dialog reports true through OnClosed. Other outcomes pass the view
 * model's own result through.
 */
using Console.ViewModels.Dialogs;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Console.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for CreateOrganisationDialog.xaml
    /// </summary>
    public partial class CreateOrganisationDialog : CustomDialog
    {
        private CreateOrganisationDialogViewModel _viewModel;
        public CreateOrganisationDialogViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; DataContext = _viewModel; }
        }

        /// <summary>
        /// Keeps its default of 0 unless OnOrganisationCreated runs, for example when the dialog is
        /// cancelled.
        /// </summary>
        public int NewId { get; private set; }

        public event EventHandler<bool> OnClosed = (e, x) => { };
        public CreateOrganisationDialog()
        {
            InitializeComponent();
            ViewModel = new CreateOrganisationDialogViewModel();
            ViewModel.OnComplete += OnComplete;
            ViewModel.OnOrganisationCreated += OnOrganisationCreated;
        }

        private void OnComplete(object sender, bool e)
        {
            OnClosed.Invoke(this, e);
        }

        private void OnOrganisationCreated(object sender, int newId)
        {
            NewId = newId;
            // NewId is assigned first so an OnClosed handler can already read it.
            OnComplete(sender, true);
        }

        private void OnPATChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property and cannot be bound, so it is
            // copied on each change.
            ViewModel.PersonalAccessToken = ((PasswordBox)sender).Password;
        }


    }
}
