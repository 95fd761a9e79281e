using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Velribex.DevOps.Service;

/// <summary>
/// Starts the worker service.
/// </summary>
public class Program
{
    public static async Task Main(string[] args)
    {
        using IHost host = BuildHost(args);
        await host.RunAsync();
    }

    /// <summary>
    /// Builds the host with the logic and backup services, and hands it to ServiceHost, which the
    /// worker resolves its services through.
    /// </summary>
    public static IHost BuildHost(string[] args)
    {
        // The console's company and product names, so both read the same local settings file.
        StorageConfiguration.SetCompanyAndProduct("Velribex", "RainyDay Backup Desktop");

        var host = Host.CreateDefaultBuilder(args)
            .ConfigureServices(services =>
            {
                services.AddDevOpsLogic();
                services.AddAdbServices();
            })
            .Build();

        ServiceHost.Host = host;
        return host;
    }
}
