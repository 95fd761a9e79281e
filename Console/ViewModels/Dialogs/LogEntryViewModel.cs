/*
 * Shows one log entry in a dialog as display strings and lets the user save its description to a
 * text file. The constructor that takes an entry copies the timestamp and log type as their
 * ToString text and the description unchanged; the parameterless constructor leaves every field
 * empty.
 */
using System;
using System.Mvvm;
using System.Windows.Input;
using Microsoft.Win32;

namespace Console.ViewModels.Dialogs;

public class LogEntryViewModel : ViewModel
{
    /// <summary>
    /// Used to decide whether export is enabled; it stays null when the parameterless constructor
    /// is used.
    /// </summary>
    private Velribex.DevOps.Entities.LogEntry? _logEntry;

    private string? _timestamp;
    public string? Timestamp
    {
        get { return _timestamp; }
        set
        {
            _timestamp = value;
            NotifyPropertyChanged(nameof(Timestamp), true);
        }
    }

    private string? _logType;

    public string? LogType
    {
        get { return _logType; }
        set
        {
            _logType = value;
            NotifyPropertyChanged(nameof(LogType), true);
        }
    }

    private string? _description;

    public string? Description
    {
        get { return _description; }
        set
        {
            _description = value;
            NotifyPropertyChanged(nameof(Description), true);
        }
    }

    /// <summary>
    /// Export is enabled only when an entry was supplied and its description contains
    /// non-whitespace text; exceptions from the dialog or the write are reported rather than
    /// thrown.
    /// </summary>
    public ICommand ExportCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                try
                {
                    var dialog = new SaveFileDialog();
                    dialog.Filter = "Text file (*.txt)|*.txt";
                    dialog.FileName = "log.txt";

                    if (dialog.ShowDialog() == true)
                    {

                        // Writes the copied description text; WriteAllText overwrites any existing
                        // file at the chosen path.
                        System.IO.File.WriteAllText(dialog.FileName, _description);
                    }
                }
                catch(Exception e)
                {
                    NotifyErrorOccurred(e);
                }
                
            },
            () => _logEntry != null && !string.IsNullOrWhiteSpace(_logEntry.Description));
        }
    }

    public LogEntryViewModel()
    {
        
    }

    public LogEntryViewModel(Velribex.DevOps.Entities.LogEntry logEntry)
    {
        _logEntry = logEntry;

        Timestamp = _logEntry.Timestamp.ToString();
        LogType = _logEntry.LogType.ToString();
        Description = _logEntry.Description;
    }
}
