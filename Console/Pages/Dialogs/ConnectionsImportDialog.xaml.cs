/*
 * Hosts the connections import view model in a MahApps dialog. Data loads once on the first Loaded
 * event. The view model's OnComplete result is passed on unchanged to the host through OnClosed.
 */
using Console.ViewModels.Dialogs;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Windows;

namespace Console.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for ConnectionsImportDialog.xaml
    /// </summary>
    public partial class ConnectionsImportDialog : CustomDialog
    {
        private ConnectionsImportDialogViewModel _viewModel;
        public ConnectionsImportDialogViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; DataContext = _viewModel; }
        }

        public event EventHandler<bool> OnClosed = (e, x) => { };

        public ConnectionsImportDialog()
        {
            InitializeComponent();
            ViewModel = new ConnectionsImportDialogViewModel();
            // Without this subscription the view model could finish its work but the host would
            // never be told to close the dialog.
            ViewModel.OnComplete += OnComplete;
        }

        private void OnComplete(object sender, bool e)
        {
            // The result from the view model is kept, so the host can tell a completed import from
            // a cancel.
            OnClosed.Invoke(this, e);
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.IsLoaded)
            {
                await ViewModel.LoadAsync();
                ViewModel.IsLoaded = true;
            }
        }
    }
}
