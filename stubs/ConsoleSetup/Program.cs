// Stand-in for the console's setup wizard, add-organisation dialog and SMTP settings (WPF, which
// cannot run here). It does what they do, through the program's own classes: writes the local
// settings file the service reads, creates and migrates the database, sets the administrator, the
// SMTP server and the logging level, and adds organisations.
//
//   ConsoleSetup --connection Sqlite --server /var/rainyday --database rainyday.db --output /var/rainyday/backups
//                --admin-user admin --admin-email admin@example.test --admin-password secret
//                --smtp-server 127.0.0.1 --smtp-port 2525 --logging Verbose
//                --org-name Contoso --org-url http://127.0.0.1:5080/contoso --org-pat PAT --org-pat-expiry 2030-01-01
//                --org BackupRepos=true --org BackupWorkItems=true ...
using System.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Local;
using Velribex.DevOps.Local.Enums;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;

var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
var organisationValues = new List<string>();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--org") organisationValues.Add(args[i + 1]);
    else options[args[i].TrimStart('-')] = args[i + 1];
}
string Option(string name) => options.TryGetValue(name, out var value) ? value : null;

// The console's company and product names, as the service uses them.
StorageConfiguration.SetCompanyAndProduct("Velribex", "RainyDay Backup Desktop");
ServiceHost.Host = new HostBuilder().ConfigureServices(services => services.AddDevOpsLogic()).Build();

var configuration = ServiceHost.GetRequiredService<IConfigurationHelper>();
if (Option("connection") != null)
{
    var settings = configuration.Settings.Duplicate();
    settings.ConnectionType = Enum.Parse<ConnectionType>(Option("connection"), true);
    settings.Server = Option("server");
    settings.PortNumber = Option("port") is { } port ? int.Parse(port) : null;
    settings.Database = Option("database");
    settings.Username = Option("user");
    settings.Password = Option("password");
    // A SQLite file needs no credentials.
    settings.TrustedConnection = settings.ConnectionType == ConnectionType.Sqlite;
    settings.OutputFolder = Option("output") ?? settings.OutputFolder;
    configuration.Update(settings);
}
Console.WriteLine($"Settings file: {configuration.FilePath}");

using (var factory = ServiceHost.GetRequiredService<IDataContextFactory>())
{
    if (!await factory.Context.CanConnectToServerAsync())
        throw new Exception($"Cannot connect to the server {factory.Settings.Server}");
    await factory.Context.EnsureDatabaseConfiguredAsync();
}

using (var settingsRepository = ServiceHost.GetRequiredService<ISettingsRepository>())
{
    if (Option("admin-user") != null)
        await settingsRepository.SetAdminCredentialsAsync(Option("admin-user"), Option("admin-email"), Option("admin-password"));

    var settings = await settingsRepository.FindAsync();
    if (settings != null && (Option("smtp-server") != null || Option("logging") != null))
    {
        settings.SmtpServer = Option("smtp-server") ?? settings.SmtpServer;
        settings.SmtpPort = Option("smtp-port") is { } smtpPort ? int.Parse(smtpPort) : settings.SmtpPort;
        settings.SmtpFromEmailAddress = Option("smtp-from") ?? settings.SmtpFromEmailAddress;
        settings.LoggingLevel = Option("logging") is { } level ? Enum.Parse<LoggingLevel>(level, true) : settings.LoggingLevel;
        await settingsRepository.AddOrUpdateAsync(settings);
    }
}

if (Option("org-name") != null)
{
    var organisation = new Organisation
    {
        Name = Option("org-name"),
        Enabled = true,
        Url = Option("org-url"),
        PAT = Option("org-pat"),
        PATExpiry = Option("org-pat-expiry") is { } expiry ? DateTime.Parse(expiry) : null,
        BackupStartTime = DateTime.Now,
        OrganisationType = OrganisationType.AzureDevOps
    };
    foreach (var value in organisationValues)
    {
        var parts = value.Split('=', 2);
        var property = typeof(Organisation).GetProperty(parts[0]) ?? throw new ArgumentException($"No organisation setting {parts[0]}");
        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        property.SetValue(organisation, TypeDescriptor.GetConverter(type).ConvertFromInvariantString(parts[1]));
    }

    using var organisationRepository = ServiceHost.GetRequiredService<IOrganisationRepository>();
    Console.WriteLine($"Organisation {organisation.Name} added with id {await organisationRepository.AddAsync(organisation)}");
}
