/*
 * Holds the splash screen's status line and the version number, which is read once from this
 * assembly when the view model is built.
 */
using System.Mvvm;

namespace Console.ViewModels
{
    public class SplashViewModel : ViewModel
    {
        private string _versionNo;
        private string _statusText;

        #region Properties

        public string VersionNo
        {
            get
            {
                return _versionNo;
            }

            set
            {
                _versionNo = value;

                NotifyPropertyChanged("VersionNo");
            }
        }

        public string VersionNoText
        {
            get
            {
                // Prefixes the current VersionNo each time it is read; the VersionNo setter raises
                // a change for VersionNo only.
                return "Version: " + VersionNo;
            }
        }

        public string StatusText
        {
            get
            {
                return _statusText;
            }

            set
            {
                _statusText = value;

                NotifyPropertyChanged("StatusText");
            }
        }

        #endregion

        public SplashViewModel()
        {
            VersionNo = GetType().Assembly.GetName().Version.ToString();
        }
    }
}
