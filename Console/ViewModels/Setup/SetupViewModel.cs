/*
 * Assembles the setup wizard: it picks which pages to show from SetupOptions and gives the wizard
 * control its close, cancel and process callbacks. Close and cancel both end in NotifyOnComplete,
 * passing true and false respectively.
 */
using Velribex.DevOps.Core.Models;
using Console.Pages.Setup;
using NorteNix.WizardControl;
using NorteNix.WizardControl.Core;
using System;
using System.Collections.ObjectModel;
using System.Mvvm;
using System.Threading.Tasks;

namespace Console.ViewModels.Setup
{
    public class SetupViewModel : ViewModel
    {
        private string _title;
        private ObservableCollection<IWizardPage> _pages;

        public WizardPageConfiguration PageConfig { get; set; }
        public string Title
        {
            get => _title;
            set
            {
                _title = value;

                NotifyPropertyChanged(nameof(Title));
            }
        }
        public ObservableCollection<IWizardPage> Pages
        {
            get => _pages;
            set
            {
                _pages = value;

                NotifyPropertyChanged(nameof(Pages));
            }
        }
        public Action CloseFunction
        {
            get
            {
                return () =>
                {
                    NotifyOnComplete(true);
                };
            }
        }
        public Action CancelFunction
        {
            get
            {
                return () =>
                {
                    NotifyOnComplete(false);
                };
            }
        }

        /// <summary>
        /// Wraps ProcessAsync in a delegate, so each call by the wizard starts a new run.
        /// </summary>
        public Func<Task<WizardProcessResult>> ProcessFunction
        {
            get
            {
                return () => ProcessAsync();
            }
        }
        public SetupViewModel(IWizardControl wizard, SetupOptions options)
        {
            Title = "Configure System";

            Pages = new ObservableCollection<IWizardPage>();

            // The page order is fixed: the connection page, when shown, comes before the admin
            // password page. With both hide options set, the list is empty.
            if (!options.HideConnectionSettings)
                Pages.Add(new ConnectionConfigurationPage(wizard));

            if(!options.HideAdminPasswordSettings)
                Pages.Add(new AdminPasswordPage(wizard, options));
        }

        /// <summary>
        /// Waits five seconds, then returns Success with no other work.
        /// </summary>
        public async Task<WizardProcessResult> ProcessAsync()
        {
            await Task.Delay(TimeSpan.FromSeconds(5));
            return WizardProcessResult.Success;
        }
    }
}
