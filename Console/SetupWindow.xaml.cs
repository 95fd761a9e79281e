/*
 * Wraps a setup wizard whose SetupViewModel is built from the window's wizard control and the
 * given options. When the wizard completes, success opens LoginWindow and closes this window, and
 * any other result just closes it.
 */
using Console.ViewModels.Setup;
using Velribex.DevOps.Core.Models;
using MahApps.Metro.Controls;
using System.Windows;

namespace Console;

/// <summary>
/// Interaction logic for SetupWindow.xaml
/// </summary>
public partial class SetupWindow : MetroWindow
{
    private SetupViewModel _viewModel;

    #region Properties

    public SetupViewModel ViewModel
    {
        get { return _viewModel; }
        set { _viewModel = value; DataContext = _viewModel; }
    }

    #endregion

    #region Constructor(s)

    public SetupWindow(SetupOptions options = null)
    {
        InitializeComponent();
        // Null options fall back to a default SetupOptions.
        var setupOptions = options == null ? new SetupOptions() : options;
        ViewModel = new SetupViewModel(wzrControl, setupOptions);
        ViewModel.OnComplete += OnComplete;
    }

    #endregion

    #region Event Handlers

    private void OnComplete(object sender, bool result)
    {
        if (result)
        {
            // Success goes on to login, where the new setup is used.
            var loginWindow = new LoginWindow();
            loginWindow.Show();
            this.Close();
        }
        else
        {
            this.Close();
        }
    }

    #endregion
}
