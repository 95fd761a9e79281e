using System.Diagnostics;
using Microsoft.AspNetCore.Builder;

namespace RainyDay.Tests;

/// <summary>
/// A data folder for the stand-in DevOps server: project Alpha with a repository of three branches
/// and two annotated tags (one of each named with a "/"), two work item types, a work item with an
/// attachment and a closed one, a project feed, pipelines and a wiki; project Beta with one repository; and an organisation feed
/// with two versions of a package. The server runs on it on a free local port.
/// </summary>
public sealed class DevOpsData : IAsyncDisposable
{
    public const string Pat = "secret-pat";

    private WebApplication _server;

    public string Folder { get; } = TestDatabases.NewFolder();

    public string OrganisationUrl { get; private set; }

    private static void Git(string folder, params string[] arguments)
    {
        var start = new ProcessStartInfo("git") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var argument in new[] { "-c", "user.name=Test", "-c", "user.email=test@example.test" }.Concat(arguments)) start.ArgumentList.Add(argument);
        using var process = Process.Start(start)!;
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, process.StandardError.ReadToEnd());
    }

    private string Write(string path, string content)
    {
        var full = Path.Combine(Folder, path);
        Directory.CreateDirectory(Path.GetDirectoryName(full)!);
        File.WriteAllText(full, content);
        return full;
    }

    private void Repository(string project, string name, bool branchAndTag)
    {
        var work = TestDatabases.NewFolder();
        Git(work, "init", "-q", "-b", "main");
        File.WriteAllText(Path.Combine(work, "readme.md"), $"# {name}");
        Git(work, "add", ".");
        Git(work, "commit", "-q", "-m", "first");
        if (branchAndTag)
        {
            Git(work, "tag", "-a", "v1.0", "-m", "release");
            Git(work, "tag", "-a", "release/2.0", "-m", "release");
            Git(work, "checkout", "-q", "-b", "develop");
            File.WriteAllText(Path.Combine(work, "develop.txt"), "next");
            Git(work, "add", ".");
            Git(work, "commit", "-q", "-m", "second");
            Git(work, "branch", "feature/login");
            Git(work, "checkout", "-q", "main");
        }
        Git(Folder, "clone", "-q", "--bare", work, Path.Combine(Folder, "projects", project, "repos", name + ".git"));
    }

    public static async Task<DevOpsData> StartAsync()
    {
        var data = new DevOpsData();
        data.Repository("Alpha", "app", true);
        data.Repository("Beta", "tools", false);
        data.Write("projects/Alpha/description.txt", "The alpha project");
        data.Write("projects/Alpha/workitemtypes/Bug.json", """{"description": "A defect", "color": "CC293D"}""");
        data.Write("projects/Alpha/workitemtypes/Task.json", """{"description": "Work to do", "color": "F2CB1D"}""");
        data.Write("projects/Alpha/workitems/1.json", """{"title": "Crash on start", "type": "Bug", "state": "Active", "reason": "New", "createdDate": "2026-01-02T10:00:00Z"}""");
        data.Write("projects/Alpha/workitems/1/log.txt", "stack trace");
        data.Write("projects/Alpha/workitems/2.json", """{"title": "Old task", "type": "Task", "state": "Closed", "reason": "Done", "createdDate": "2026-01-01T10:00:00Z"}""");
        data.Write("projects/Alpha/feeds/alpha-feed/Alpha.Lib.1.0.0.nupkg", "alpha package");
        data.Write("projects/Alpha/pipelines/ci.yaml", "steps: []");
        data.Write("projects/Alpha/pipelines/legacy.build", "");
        data.Write("projects/Alpha/pipelines/deploy.release", "Deploys alpha");
        Directory.CreateDirectory(Path.Combine(data.Folder, "projects/Alpha/wikis/Alpha.wiki"));
        data.Write("feeds/shared/Shared.Pkg.1.0.0.nupkg", "shared 1.0.0");
        data.Write("feeds/shared/Shared.Pkg.1.1.0.nupkg", "shared 1.1.0");

        var url = $"http://127.0.0.1:{ServiceHarness.FreePort()}";
        data._server = DevOpsServer.Server.Build(new[] { "--data", data.Folder, "--pat", Pat, "--urls", url });
        await data._server.StartAsync();
        data.OrganisationUrl = url + "/contoso";
        return data;
    }

    public async ValueTask DisposeAsync() => await _server.DisposeAsync();
}
