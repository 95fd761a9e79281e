/*
 * Shows one backup's details in a separate window. The constructor creates a BackupDetailViewModel
 * for the given id and makes it the DataContext. The first Loaded event loads its data. Each
 * selection change asks the view model to load project details.
 */
using Console.ViewModels.Dialogs;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Console.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for BackupDetailWindow.xaml
    /// </summary>
    public partial class BackupDetailWindow : MetroWindow
    {
        private BackupDetailViewModel _viewModel;
        public BackupDetailViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; DataContext = _viewModel; }
        }
        public BackupDetailWindow(int backupId)
        {
            InitializeComponent();
            ViewModel = new BackupDetailViewModel(backupId);

        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            // IsLoaded is set only after the await finishes, so a second Loaded that arrives
            // during the first load starts another load.
            if (!ViewModel.IsLoaded)
            {
                await ViewModel.LoadAsync();
                ViewModel.IsLoaded = true;
            }

        }

        private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs on every selection change, so fast changes can leave several loads running at
            // once.
            await ViewModel.LoadProjectDetailsAsync();
        }
    }
}
