using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Console;

public partial class App
{
    /// <summary>
    /// The console reaches the database and the logic through the same services as the worker.
    /// </summary>
    private static void ConfigureServices(IConfiguration configuration, IServiceCollection services)
    {
        services.AddDevOpsLogic();
    }
}
