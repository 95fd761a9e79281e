/*
 * Opens a window showing one LogEntry, wrapped in a LogEntryViewModel that becomes the
 * DataContext.
 */
using Console.ViewModels.Dialogs;
using Velribex.DevOps.Entities;
using MahApps.Metro.Controls;

namespace Console.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for LogItemViewerDialog.xaml
    /// </summary>
    public partial class LogItemViewerDialog : MetroWindow
    {
        private LogEntryViewModel _viewModel;
        public LogEntryViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; DataContext = _viewModel; }
        }
        public LogItemViewerDialog(LogEntry logEvent)
        {
            InitializeComponent();
            // The view model is created once per window. Showing a different entry means opening a
            // new window.
            ViewModel = new LogEntryViewModel(logEvent);
        }
    }
}
