/*
 * Runs the registration view model in a modal MetroWindow. When the view model completes, its
 * result is written to DialogResult, and closing is blocked while the view model is busy. Data
 * loads once on the first Loaded event.
 */
using Console.ViewModels.Dialogs;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;

namespace Console.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for RegistrationWindow.xaml
    /// </summary>
    public partial class RegistrationWindow : MetroWindow
    {
        private RegistrationViewModel _viewModel;
        public RegistrationViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; DataContext = _viewModel; }
        }


        public RegistrationWindow()
        {
            InitializeComponent();
            ViewModel = new RegistrationViewModel();
            ViewModel.OnComplete += ViewModel_OnComplete;
        }

        private void ViewModel_OnComplete(object sender, bool e)
        {
            // Setting DialogResult closes the window. That close still goes through
            // MetroWindow_Closing, which cancels it while IsBusy is true.
            DialogResult = e;
        }

        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            // Blocks every kind of close during work, including the title-bar button and a
            // DialogResult set by OnComplete.
            if (ViewModel.IsBusy)
            {
                e.Cancel = true;
            }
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
