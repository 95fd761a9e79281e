using System.Linq;
using System.Mvvm;
using System.ServiceProcess;
using System.Threading.Tasks;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;

namespace Console.ViewModels
{
    public partial class MainViewModel
    {
        /// <summary>
        /// Looks for the worker service among the computer's services; when it is not installed the
        /// user is told once, and the local settings remember that.
        /// </summary>
        private async Task CheckServiceAsync()
        {
            var configuration = ServiceHost.GetRequiredService<IConfigurationHelper>();
            if (ServiceController.GetServices().Any(IsRainyDayService) || configuration.Settings.NotifiedAboutInstallingService)
            {
                return;
            }

            configuration.Settings.NotifiedAboutInstallingService = true;
            configuration.SyncronizeSettings();
            await UI.ShowAlertAsync("Service not installed", $"The {serviceName} is not installed on this computer, so no backups will run until it is installed.");
        }
    }
}
