/*
 * Shows log entries in a window backed by a LogViewerViewModel, loading them once when the window
 * first loads. A progress indicator follows the view model's busy state, and double-clicking a row
 * opens that entry in a modal dialog.
 */
using System;
using System.Windows.Input;

using Console.ViewModels;
using Velribex.DevOps.Entities;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Console;

/// <summary>
/// Interaction logic for LogViewerWindow.xaml
/// </summary>
public partial class LogViewerWindow : MetroWindow
{
    private LogViewerViewModel _viewModel;

    #region Properties

    public LogViewerViewModel ViewModel
    {
        get { return _viewModel; }
        // Setting the view model also makes it the DataContext, so every binding in the window
        // follows a replacement.
        set { _viewModel = value; DataContext = _viewModel; }
    }

    #endregion


    #region Constructor(s)
    public LogViewerWindow()
    {
        InitializeComponent();
        ViewModel = new LogViewerViewModel();
        ViewModel.OnIsBusyChanged += OnBusyChanged;
    }

    #endregion

    #region Event Handlers

    private void OnBusyChanged(object sender, bool e)
    {
        // Dispatcher.Invoke runs the change on the window's thread even when the event is raised
        // elsewhere; Hidden keeps the bar's layout space, so rows don't shift.
        Dispatcher.Invoke(() => prgWorking.Visibility = e ? Visibility.Visible : Visibility.Hidden);
    }
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Loaded can fire again when the window is re-shown, and this flag stops a second load.
        if (!ViewModel.IsLoaded)
        {
            await ViewModel.LoadAsync();
        }
    }

    private void OnDoubleClick(object sender, MouseButtonEventArgs e) 
    {
        if (sender != null)
        {
            var row = (sender as DataGridRow);
            // Rows whose item is not a LogEntry are ignored.
            if (row.Item is LogEntry)
            {
                var wnd = new Pages.Dialogs.LogItemViewerDialog(row.Item as LogEntry);
                wnd.Owner = this;
                wnd.ShowDialog();
            }

        }
    }

    #endregion
}
