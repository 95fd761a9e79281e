using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic.Contracts;

namespace RainyDay.Tests;

/// <summary>
/// Tests that build the service's host share its static ServiceHost and settings location, so
/// they run one at a time.
/// </summary>
[CollectionDefinition("Service", DisableParallelization = true)]
public class ServiceCollection
{
}

/// <summary>
/// The SMTP server (Debian's python3-aiosmtpd) on a free local port, printing every mail it gets.
/// </summary>
public sealed class SmtpSink : IDisposable
{
    private readonly Process _process;
    private readonly StringBuilder _output = new();

    public int Port { get; }

    public SmtpSink()
    {
        Port = ServiceHarness.FreePort();
        _process = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{Port}") { RedirectStandardOutput = true, UseShellExecute = false })!;
        _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.BeginOutputReadLine();
        ServiceHarness.WaitUntil(() => { try { using var client = new TcpClient("127.0.0.1", Port); return true; } catch (SocketException) { return false; } }, "SMTP server start");
    }

    public string Mail
    {
        get { lock (_output) return _output.ToString(); }
    }

    public void WaitForMail(string text) => ServiceHarness.WaitUntil(() => Mail.Contains(text), $"a mail with '{text}'");

    public void Dispose()
    {
        _process.Kill(true);
        _process.Dispose();
    }
}

public static class ServiceHarness
{
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Reads the database of the current settings through a context of its own.
    /// </summary>
    public static async Task<T> QueryAsync<T>(Func<IDataContext, Task<T>> query)
    {
        using var factory = Velribex.DevOps.Logic.ServiceHost.GetRequiredService<IDataContextFactory>();
        return await query(factory.Context);
    }

    public static void WaitUntil(Func<bool> condition, string what, int seconds = 60)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end) throw new TimeoutException($"Waited {seconds}s for {what}");
            Thread.Sleep(200);
        }
    }

    /// <summary>
    /// Points the local settings at a new folder and builds the service's host on it, as the
    /// service starts; with a database, it is created and set up as the console's wizard does.
    /// </summary>
    public static async Task<IHost> ConfigureAsync(LocalSettings settings = null, bool createDatabase = true, int? smtpPort = null, LoggingLevel loggingLevel = LoggingLevel.Verbose)
    {
        var home = TestDatabases.NewFolder();
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        var host = Velribex.DevOps.Service.Program.BuildHost(Array.Empty<string>());
        if (settings == null)
        {
            return host;
        }

        settings.OutputFolder = Path.Combine(home, "backups");
        host.Services.GetRequiredService<IConfigurationHelper>().Update(settings);
        using var scope = host.Services.CreateScope();
        if (createDatabase)
        {
            await scope.ServiceProvider.GetRequiredService<IDataContextFactory>().Context.EnsureDatabaseConfiguredAsync();
            var settingsRepository = scope.ServiceProvider.GetRequiredService<ISettingsRepository>();
            await settingsRepository.SetAdminCredentialsAsync("admin", "admin@example.test", "secret");
            var stored = await settingsRepository.FindAsync();
            stored.SmtpServer = smtpPort.HasValue ? "127.0.0.1" : null;
            stored.SmtpPort = smtpPort;
            stored.LoggingLevel = loggingLevel;
            await settingsRepository.AddOrUpdateAsync(stored);
        }
        return host;
    }

    /// <summary>
    /// Runs the service program on the current settings until its output holds every text, then
    /// stops it and returns what it printed.
    /// </summary>
    public static string RunService(params string[] until) => RunService(output => until.All(output.Contains));

    public static string RunService(Func<string, bool> until)
    {
        // The service's own build output, with its own dependencies (tests/RainyDay.Tests/bin/<configuration>/net10.0 here).
        var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;
        var service = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../Velribex.DevOps.Service/bin", configuration, "net10.0/Velribex.DevOps.Service.dll"));
        var start = new ProcessStartInfo("dotnet", service) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        start.Environment["XDG_DATA_HOME"] = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        var output = new StringBuilder();
        using var process = Process.Start(start)!;
        process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        try
        {
            WaitUntil(() => { lock (output) return until(output.ToString()); }, "the service's output", 90);
        }
        finally
        {
            process.Kill(true);
            process.WaitForExit();
        }
        lock (output) return output.ToString();
    }
}
