/*
 * Lists backups in a MahApps dialog backed by BackupLogViewerViewModel, whose data loads on the
 * first Loaded event. Double-clicking a row opens a BackupDetailWindow for that backup, owned by
 * the application's first MetroWindow. The Close button does not close the dialog itself; it
 * raises OnClosed with true for the host to handle.
 */
using Console.ViewModels.Backups;
using Console.ViewModels.Dialogs;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Console.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for BackupLogViewer.xaml
    /// </summary>
    public partial class BackupLogViewer : CustomDialog
    {
        private BackupLogViewerViewModel _viewModel;
        public BackupLogViewerViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; DataContext = _viewModel; }
        }

        /// <summary>
        /// Starts with an empty handler so Invoke works even when the host has not subscribed.
        /// </summary>
        public event EventHandler<bool> OnClosed = (e, x) => { };

        public BackupLogViewer()
        {
            InitializeComponent();
            ViewModel = new BackupLogViewerViewModel();
        }

        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            OnClosed.Invoke(this, true);
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.IsLoaded)
            {
                await ViewModel.LoadAsync();
                ViewModel.IsLoaded = true;
            }
        }

        private void OnBackupDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The handler is attached to DataGridRow, so the sender is a row. Its Item is
            // null-checked because a row bound to another type yields null from the as cast.
            if (sender is DataGridRow)
            {

                var record = (sender as DataGridRow).Item as BackupItemViewModel;
                if (record != null)
                {

                    var window = new BackupDetailWindow(record.Id);
                    // First() picks the first MetroWindow in the application's window list and
                    // throws if none is open.
                    var owner = Application.Current.Windows.OfType<MetroWindow>().First();
                    window.Owner = owner;
                    // Show is modeless, so the log stays usable and several detail windows can be
                    // open at once.
                    window.Show();
                }
            }

        }
    }
}
