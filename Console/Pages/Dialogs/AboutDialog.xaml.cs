/*
 * Shows an About dialog that binds to itself. The constructor makes the instance its own
 * DataContext and fills VersionNo from the running assembly's version. Click handlers and a
 * command open a mail client or web pages through PlatformHelper.OpenBrowser. Closing is left to
 * the host, which is told through OnClosed.
 */
using Console.Helpers;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.ComponentModel;
using System.Mvvm;
using System.Windows;
using System.Windows.Input;

namespace Console.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : CustomDialog, INotifyPropertyChanged
    {
        private string _versionNo;

        public string VersionNo
        {
            get => _versionNo;
            set
            {
                _versionNo = value;
                // The field initialiser gives PropertyChanged an empty handler, so Invoke needs no
                // null check here.
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(VersionNo)));
            }
        }

        public string VersionNoText => $"Version: {VersionNo}";

        public event EventHandler<bool> OnClosed = (e, x) => { };
        public event PropertyChangedEventHandler PropertyChanged = (e, x) => { };

        public AboutDialog()
        {
            InitializeComponent();
            // DataContext is set before VersionNo so the version's change notification reaches
            // bindings that already exist.
            DataContext = this;
            VersionNo = GetType().Assembly.GetName().Version.ToString();
        }
        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            // The dialog does not close itself; true is handed to whoever shows it, and that
            // caller closes it.
            OnClosed.Invoke(this, true);
        }
        private void OnClickEmail(object sender, RoutedEventArgs e)
        {
            PlatformHelper.OpenBrowser("mailto:support@devops-backup.example");
        }

        /// <summary>
        /// Each read of this property builds a new DelegateCommand around the same action.
        /// </summary>
        public ICommand ShowCCUrlCommand => new DelegateCommand(() =>
        {
            try
            {
                PlatformHelper.OpenBrowser("https://creativecommons.org/licenses/by/4.0/");
            }
            catch (Exception)
            {
                // Prevent ui thread crash;
            }
        });



        private void OnViewWebsite(object sender, RoutedEventArgs e)
        {
            PlatformHelper.OpenBrowser("https://www.devops-backup.example");
        }
    }
}
