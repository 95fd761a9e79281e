/*
 * Hosts the settings dialog. The constructor creates the view model, makes it the data context and
 * forwards its completion as OnClosed. Loading runs on the first Loaded event only, and the SMTP
 * password is copied in by hand because WPF's PasswordBox.Password cannot be bound.
 */
using Console.ViewModels.Dialogs;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Console.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog : CustomDialog
    {
        private SettingsDialogViewModel _viewModel;

        public SettingsDialogViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; DataContext = _viewModel; }
        }

        /// <summary>
        /// True when the settings were applied, so the caller reloads.
        /// </summary>
        public event EventHandler<bool> OnClosed = (e, x) => { };

        public SettingsDialog()
        {
            InitializeComponent();
            ViewModel = new SettingsDialogViewModel();
            ViewModel.OnComplete += (sender, applied) => OnClosed.Invoke(this, applied);
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the dialog is shown again; the IsLoaded flag keeps a
            // second LoadAsync from replacing edits already made.
            if (!ViewModel.IsLoaded)
            {
                await ViewModel.LoadAsync();
                ViewModel.IsLoaded = true;
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.SmtpPassword = ((PasswordBox)sender).Password;
        }
    }
}
