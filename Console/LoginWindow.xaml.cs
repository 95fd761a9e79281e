/*
 * Drives sign-in with a LoginViewModel, which tries an automatic login on load and raises events
 * that decide the next window. A successful login opens MainWindow, a failed or cancelled one
 * closes this window, and a request for the connection wizard opens SetupWindow.
 */
using Console.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using System.Mvvm;

namespace Console;

/// <summary>
/// Interaction logic for LoginWindow.xaml
/// </summary>
public partial class LoginWindow : MetroWindow
{
    private LoginViewModel _viewModel;
    
    #region Properties

    public LoginViewModel ViewModel
    {
        get { return _viewModel; }
        set { _viewModel = value; DataContext = _viewModel; }
    }

    #endregion


    #region Constructor(s)
    public LoginWindow()
    {
        InitializeComponent();
        ViewModel = new LoginViewModel();
        ViewModel.OnComplete += OnComplete;
        ViewModel.OnRequestShowConnectionWizard += OnShowconnectionWizard;
    }

    #endregion

    #region Event Handlers

    private void OnShowconnectionWizard(object sender, EventArgs e)
    {
        // The request may arrive from a background thread, so the new window is created on the UI
        // thread before this one closes.
        UI.InvokeOnUIThread(() =>
            {
                var mainWnd = new SetupWindow();
                mainWnd.Show();
                this.Close();
            });
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The automatic login runs on the thread pool so Loaded returns at once; its outcome comes
        // back through OnComplete, which switches to the UI thread itself.
        _ = Task.Run(async () =>
        {
            await ViewModel.TryLoginAsync();
        });
    }

    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        // PasswordBox.Password can't be bound, so each change is copied into the view model by
        // hand.
        ViewModel.Password = ((PasswordBox)sender).Password;
    }

    private void OnComplete(object sender, bool result)
    {
        UI.InvokeOnUIThread(() =>
        {
            // True opens the main window; false just closes this one.
            if (result)
            {
                var mainWnd = new MainWindow();
                mainWnd.Show();
                this.Close();
            }
            else
            {
                Close();
            }
        });
    }

    private async void OnKeyUp(object sender, KeyEventArgs e)
    {
        // In WPF, Key.Return and Key.Enter share one value, so either test matches the same key.
        if (e.Key.Equals(Key.Return) || e.Key.Equals(Key.Enter))
        {
            await ViewModel.LoginAsync();
        }
    }

    #endregion
}
