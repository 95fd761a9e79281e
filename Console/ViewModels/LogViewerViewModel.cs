/*
 * Shows the log entries that fall between two dates, with commands to reload them or clear them
 * all. The date setters snap FromDate to midnight and ToDate to 23:59:59, and each pushes the
 * other bound when the range would invert, so after any set FromDate is not after ToDate.
 * LoadAsync refills Items from the repository for that range. ClearAsync empties both the list and
 * the store, and ClearCommand asks for confirmation first, then reloads. IsBusy covers each
 * repository call, and errors are passed to NotifyErrorOccurred.
 */
using Velribex.DevOps.Entities;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using Microsoft.VisualStudio.Services.Common;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Console.ViewModels
{
    public class LogViewerViewModel : System.Mvvm.ViewModel
    {
        private ObservableCollection<LogEntry> _items = new ObservableCollection<LogEntry>();
        private DateTime _fromDate;
        private DateTime _toDate;

        public ObservableCollection<LogEntry> Items
        {
            get { return _items; }
            set { _items = value; NotifyPropertyChanged(nameof(Items)); }
        }

        public DateTime ToDate
        {
            get { return _toDate; }
            set 
            {
                // Only the calendar day of the value is kept, so setting 10th 08:30 stores 10th
                // 23:59:59.
                _toDate = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59);

                if (_toDate < _fromDate)
                {
                    // Example: with FromDate on the 10th, setting ToDate to the 5th stores 5th
                    // 23:59:59 and moves FromDate to 4th 00:00:00. The nested FromDate setter then
                    // finds no inversion, so the recursion stops.
                    var adjusted = _toDate.AddDays(-1);
                    FromDate = new DateTime(adjusted.Year, adjusted.Month, adjusted.Day, 00, 00, 00);
                }
                NotifyPropertyChanged(nameof(ToDate));
            }
        }

        public DateTime FromDate
        {
            get { return _fromDate; }
            set 
            { 
                _fromDate = new DateTime(value.Year, value.Month, value.Day, 00, 00, 00);

                if (_fromDate > _toDate)
                {
                    // This mirrors the ToDate case. With ToDate on the 5th, setting FromDate to
                    // the 10th moves ToDate to 11th 23:59:59.
                    var adjusted = _fromDate.AddDays(1);
                    ToDate = new DateTime(adjusted.Year, adjusted.Month, adjusted.Day, 23, 59, 59);
                }
                NotifyPropertyChanged(nameof(FromDate));
            }
        }

        public ICommand RefreshCommand
        {
            get 
            {
                // A new command object is built on every read, and it awaits LoadAsync inside the
                // async lambda.
                return new System.Mvvm.DelegateCommand(async () =>
                {
                    await LoadAsync();
                });
            }
        }

        public ICommand ClearCommand
        {
            get
            {
                return new System.Mvvm.DelegateCommand(async () =>
                {
                    var confirm = await System.Mvvm.UI.ShowConfirmationDialogAsync("Clear All Log Entries", "Are you sure you want to clear all of the log entries?");

                    if (!confirm)
                    {
                        return;
                    }

                    await ClearAsync();
                    await LoadAsync();
                });
            }
        }

        public LogViewerViewModel()
        {
            var now = DateTime.Now;
            // ToDate is set first while _fromDate still holds its default minimum value, so no
            // adjustment fires. If today is the 10th, the range becomes 7th 00:00:00 to 10th
            // 23:59:59.
            ToDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
            var from = ToDate.AddDays(-3);
            FromDate = new DateTime(from.Year, from.Month, from.Day, 0, 0, 0);
        }

        public async Task ClearAsync()
        {
            try
            {
                IsBusy = true;
                // The list is emptied before the store call, so the view is empty even if clearing
                // the store throws.
                Items.Clear();
                using (var logRepo = ServiceHost.GetRequiredService<ILoggingRepository>())
                {
                    await logRepo.ClearAsync();
                }
                IsBusy = false;
            }
            catch (Exception x)
            {
                IsBusy = false;
                NotifyErrorOccurred(x, "Error loading log items");
            }
        }

        public async Task LoadAsync()
        {
            try
            {
                IsBusy = true;
                // The same collection is cleared and refilled rather than replaced, so the Items
                // setter never runs and bindings keep the same instance.
                Items.Clear();
                using (var logRepo = ServiceHost.GetRequiredService<ILoggingRepository>())
                {
                    var results = await logRepo.FindAsync(FromDate, ToDate);
                    Items.AddRange(results);
                }
                IsBusy = false;
            }
            catch (Exception x)
            {
                IsBusy = false;
                NotifyErrorOccurred(x, "Error loading log items");
            }
        }
    }
}
