using System.Diagnostics;
using System.Threading.Tasks;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;

namespace Console.Helpers;

public static class PlatformHelper
{
    /// <summary>
    /// Checks the administrator's credentials against the database. Valid ones are kept in the local
    /// settings when remember is on, so the next start logs in by itself, and cleared when it is off.
    /// </summary>
    public static async Task<bool> ValidateCredentialsAsync(string username, string password, bool remember)
    {
        bool valid;
        using (var settingsRepository = ServiceHost.GetRequiredService<ISettingsRepository>())
        {
            valid = await settingsRepository.ValidateCredentialsAsync(username, password);
        }

        if (valid)
        {
            var configuration = ServiceHost.GetRequiredService<IConfigurationHelper>();
            var settings = configuration.Settings;
            settings.AdminRemember = remember;
            settings.AdminUsername = remember ? username : string.Empty;
            settings.AdminPassword = remember ? password : string.Empty;
            configuration.Update(settings);
        }

        return valid;
    }

    /// <summary>
    /// Opens the address with the program the system uses for it, a browser or a mail client.
    /// </summary>
    public static void OpenBrowser(string url)
    {
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }
}
