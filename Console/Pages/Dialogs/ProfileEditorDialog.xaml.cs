/*
 * Edits the user profile in a MahApps dialog. The constructor wires three view model events:
 * completion, which is forwarded to the host as OnClosed; a request to empty the password boxes;
 * and busy changes, which toggle a progress indicator. Each PasswordBox pushes its text into the
 * view model on every change, because the password cannot be bound. Loading starts on a
 * thread-pool task from the Loaded event, so view model events can arrive off the UI thread.
 */
using Console.ViewModels.Dialogs;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace Console.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for ProfileEditorDialog.xaml
    /// </summary>
    public partial class ProfileEditorDialog : CustomDialog
    {
        private ProfileEditorDialogViewModel _viewModel;

        public ProfileEditorDialogViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; DataContext = _viewModel; }
        }

        public event EventHandler<bool> OnClosed = (e, x) => { };


        public ProfileEditorDialog()
        {
            InitializeComponent();
            ViewModel = new ProfileEditorDialogViewModel();
            ViewModel.OnComplete += OnComplete;
            ViewModel.OnClearPasswords += OnClearPasswords;
            ViewModel.OnIsBusyChanged += OnIsBusyChanged;
        }

        private void OnClearPasswords(object sender, EventArgs e)
        {
            // All three boxes are emptied by hand, since clearing the view model properties would
            // not reach unbound PasswordBoxes.
            extPassword.Password = string.Empty;
            pwdPassword.Password = string.Empty;
            pwdPasswordConfirm.Password = string.Empty;
        }

        private void OnIsBusyChanged(object sender, bool e)
        {
            // Marshalled to the UI thread because the busy event can be raised from the
            // thread-pool load started in CustomDialog_Loaded.
            UI.InvokeOnUIThread(() =>
            {
                // Hidden rather than Collapsed keeps the indicator's space, so the layout does not
                // shift when it appears.
                prgWorking.Visibility =
                e ? Visibility.Visible : Visibility.Hidden;

            });
        }


        private void OnComplete(object sender, bool e)
        {
            OnClosed.Invoke(this, e);
        }

        private void OnCurrentPasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.CurrentPassword = ((PasswordBox)sender).Password;
        }
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.AdminPassword = ((PasswordBox)sender).Password;
        }

        private void OnPasswordConfirmChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.AdminPasswordConfirm = ((PasswordBox)sender).Password;
        }

        private void CustomDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The task is discarded and not awaited, so the handler returns at once. The IsLoaded
            // check and assignment both run on a pool thread.
            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                if (!ViewModel.IsLoaded)
                {
                    await ViewModel.LoadAsync();
                    ViewModel.IsLoaded = true;
                }
            });
        }
    }
}
