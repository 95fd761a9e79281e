// Stand-in for an Azure DevOps server (none can be had here). It serves one organisation at
// http://127.0.0.1:<port>/<organisation> from a data folder, on the routes that
// stubs/AzureDevOps calls, and refuses any request whose basic-auth password is not the PAT:
//
//   dotnet run --project stubs/DevOpsServer -- --data <folder> --pat <token> [--organisation contoso] [--urls http://127.0.0.1:5080]
//
// The data folder holds everything it answers with:
//   projects/<Project>/description.txt          optional
//   projects/<Project>/repos/<Repo>.git         bare git repositories; their paths are the clone URLs
//   projects/<Project>/workitemtypes/<Type>.json  {"description", "color", "isDisabled"}
//   projects/<Project>/workitems/<Id>.json      {"title", "type", "state", "reason", "description", "createdDate", "changedDate"}
//   projects/<Project>/workitems/<Id>/<file>    the work item's attachments
//   projects/<Project>/feeds/<Feed>/*.nupkg     project feeds
//   projects/<Project>/pipelines/<Name>.yaml | .build | .release   YAML, classic and release pipelines
//   projects/<Project>/wikis/<Name>/            project wikis
//   feeds/<Feed>/*.nupkg                        organisation feeds
//   denied                                      areas the PAT may not read (git, wit, packaging, build, release, wiki), one a line
// Ids are derived from names, so they stay the same from one start to the next.
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DevOpsServer;

public static class Server
{
    public static async Task Main(string[] args)
    {
        await Build(args).RunAsync();
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var config = builder.Configuration;
        var data = new DataFolder(config["data"] ?? throw new ArgumentException("--data <folder> is required"));
        string pat = config["pat"] ?? throw new ArgumentException("--pat <token> is required");
        string organisation = config["organisation"] ?? "contoso";
        builder.WebHost.UseUrls(config["urls"] ?? "http://127.0.0.1:5080");
        var app = builder.Build();

        app.Use(async (context, next) =>
        {
            var header = context.Request.Headers.Authorization.ToString();
            var given = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))) : string.Empty;
            if (given.Substring(given.IndexOf(':') + 1) != pat)
            {
                context.Response.StatusCode = 401;
                return;
            }
            var area = context.Request.Path.Value!.Split('/').SkipWhile(x => x != "_apis" && x != "_packaging").Skip(1).FirstOrDefault();
            if (context.Request.Path.Value.Contains("/_packaging/")) area = "packaging";
            if (data.Denied.Contains(area ?? string.Empty))
            {
                context.Response.StatusCode = 403;
                return;
            }
            await next();
        });

        var org = app.MapGroup("/" + organisation);
        string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}/{organisation}";
        object List(IEnumerable<object> items) { var value = items.ToList(); return new { count = value.Count, value }; }

        org.MapGet("/_apis/projects", (HttpContext c) => List(data.Projects().Select(p => (object)new
        {
            id = data.Id("project", p), name = p, abbreviation = (string)null, description = data.Text(Path.Combine(data.ProjectFolder(p), "description.txt")),
            url = $"{Base(c)}/_apis/projects/{data.Id("project", p)}", state = 1
        })));

        object Repo(HttpContext c, string project, string path) => new
        {
            id = data.Id("repo", path), name = Path.GetFileNameWithoutExtension(path), defaultBranch = Git(path, "symbolic-ref", "HEAD").Trim(),
            url = $"{Base(c)}/_apis/git/repositories/{data.Id("repo", path)}", webUrl = path, remoteUrl = path,
            projectReference = new { id = data.Id("project", project), name = project }
        };
        org.MapGet("/_apis/git/repositories", (HttpContext c) => List(data.Repos().Select(r => Repo(c, r.project, r.path))));
        org.MapGet("/{project:guid}/_apis/git/repositories", (HttpContext c, Guid project) => List(data.Repos().Where(r => data.Id("project", r.project) == project).Select(r => Repo(c, r.project, r.path))));
        // Azure DevOps also reports aheadCount, behindCount and isBaseVersion for each branch;
        // this route returns only the branch name and its head commit.
        org.MapGet("/_apis/git/repositories/{repo:guid}/stats/branches", (Guid repo) => data.Repo(repo) is { } path
            ? Results.Ok(List(Refs(path, "refs/heads").Select(r => (object)new { name = r.name.Substring("refs/heads/".Length), commit = new { commitId = r.id } })))
            : Results.NotFound());
        org.MapGet("/_apis/git/repositories/{repo:guid}/refs", (HttpContext c, Guid repo) => data.Repo(repo) is { } path
            ? Results.Ok(List(Refs(path, "refs/" + c.Request.Query["filter"]).Select(r => (object)new { name = r.name, objectId = r.id, peeledObjectId = r.peeled, url = $"{Base(c)}/_apis/git/repositories/{repo}/refs?filter={r.name.Substring(5)}" })))
            : Results.NotFound());
        // Azure DevOps honours the path and $format query parameters on this route; here they are
        // ignored, and the whole tree of the named branch or tag always comes back as one zip.
        org.MapGet("/_apis/git/repositories/{repo:guid}/items", (HttpContext c, Guid repo) =>
        {
            var path = data.Repo(repo);
            string version = c.Request.Query["versionDescriptor.version"];
            string kind = c.Request.Query["versionDescriptor.versionType"] == "tag" ? "refs/tags/" : "refs/heads/";
            if (path == null || Refs(path, kind + version).All(r => r.name != kind + version)) return Results.NotFound();
            var zip = Path.GetTempFileName();
            Git(path, "archive", "--format=zip", "-o", zip, kind + version);
            var bytes = File.ReadAllBytes(zip);
            File.Delete(zip);
            return Results.File(bytes, "application/zip", $"{version}.zip");
        });

        org.MapGet("/{project:guid}/_apis/wit/workitemtypes", (HttpContext c, Guid project) => List(data.InProject(project, "workitemtypes", "*.json").Select(f =>
        {
            var json = JsonNode.Parse(File.ReadAllText(f))!;
            var name = Path.GetFileNameWithoutExtension(f);
            return (object)new { name, description = (string)json["description"], color = (string)json["color"], isDisabled = (bool?)json["isDisabled"] ?? false, url = $"{Base(c)}/{project}/_apis/wit/workitemtypes/{name}" };
        })));
        // Azure DevOps lists work items only by an ids parameter and leaves filtering to WIQL
        // queries; this route instead filters the project's files itself by the types,
        // includeClosed and changedSince parameters.
        org.MapGet("/{project:guid}/_apis/wit/workitems", (HttpContext c, Guid project) =>
        {
            var types = c.Request.Query["types"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries);
            bool includeClosed = bool.Parse(c.Request.Query["includeClosed"].FirstOrDefault() ?? "false");
            DateTime? since = c.Request.Query["changedSince"].FirstOrDefault() is { } s ? DateTime.Parse(s).ToUniversalTime() : null;
            return List(data.InProject(project, "workitems", "*.json").Select(f => (file: f, json: JsonNode.Parse(File.ReadAllText(f))!))
                .Where(x => types.Contains((string)x.json["type"]))
                .Where(x => includeClosed || !new[] { "Closed", "Done", "Removed" }.Contains((string)x.json["state"]))
                .Where(x => since == null || DateTime.Parse((string)x.json["changedDate"] ?? (string)x.json["createdDate"]).ToUniversalTime() > since)
                .Select(x =>
                {
                    var id = int.Parse(Path.GetFileNameWithoutExtension(x.file));
                    var attachments = Path.ChangeExtension(x.file, null);
                    return (object)new
                    {
                        id,
                        fields = new Dictionary<string, object>
                        {
                            ["System.Title"] = (string)x.json["title"], ["System.WorkItemType"] = (string)x.json["type"], ["System.State"] = (string)x.json["state"],
                            ["System.Reason"] = (string)x.json["reason"], ["System.Description"] = (string)x.json["description"], ["System.CreatedDate"] = (string)x.json["createdDate"],
                            ["System.AreaPath"] = data.Projects().First(p => data.Id("project", p) == project)
                        },
                        relations = (Directory.Exists(attachments) ? Directory.GetFiles(attachments) : Array.Empty<string>()).Select(a => new
                        {
                            rel = "AttachedFile", url = $"{Base(c)}/_apis/wit/attachments/{data.Id("attachment", a)}", attributes = new { name = Path.GetFileName(a) }
                        })
                    };
                }));
        });
        org.MapGet("/_apis/wit/attachments/{id:guid}", (Guid id) => data.Attachment(id) is { } file ? Results.File(File.ReadAllBytes(file), "application/octet-stream", Path.GetFileName(file)) : Results.NotFound());

        org.MapGet("/_apis/packaging/feeds", (HttpContext c) => List(data.Feeds().Select(f => (object)new
        {
            id = data.Id("feed", f.path).ToString(), name = Path.GetFileName(f.path), description = $"Feed {Path.GetFileName(f.path)}",
            url = $"{Base(c)}/_apis/packaging/feeds/{data.Id("feed", f.path)}",
            project = f.project == null ? null : new { id = data.Id("project", f.project), name = f.project }
        })));
        org.MapGet("/_apis/packaging/feeds/{feed:guid}/packages", (Guid feed) => data.Feed(feed) is { } path
            ? Results.Ok(List(Packages(path).GroupBy(p => p.id, StringComparer.OrdinalIgnoreCase).Select(g => (object)new
            {
                id = data.Id("package", path + g.Key).ToString(), name = g.Key, protocolType = "NuGet", versions = g.Select(v => new { id = data.Id("version", v.file).ToString(), version = v.version })
            })))
            : Results.NotFound());
        // The NuGet service index of an Azure Artifacts feed lists several resources, such as
        // search, registrations and publish; this index lists only PackageBaseAddress, so only
        // flat-container downloads work against it.
        IResult Index(HttpContext c, string feed, string project) => data.FeedByName(feed, project) == null ? Results.NotFound() : Results.Ok(new Dictionary<string, object>
        {
            ["version"] = "3.0.0",
            ["resources"] = new[] { new Dictionary<string, string> { ["@id"] = $"{Base(c)}/{(project == null ? "" : project + "/")}_packaging/{feed}/nuget/v3/flat2/", ["@type"] = "PackageBaseAddress/3.0.0" } }
        });
        IResult Content(string feed, string project, string id, string version) => data.FeedByName(feed, project) is { } path
            && Packages(path).FirstOrDefault(p => p.id.Equals(id, StringComparison.OrdinalIgnoreCase) && p.version.Equals(version, StringComparison.OrdinalIgnoreCase)) is { file: not null } package
            ? Results.File(File.ReadAllBytes(package.file), "application/octet-stream") : Results.NotFound();
        org.MapGet("/_packaging/{feed}/nuget/v3/index.json", (HttpContext c, string feed) => Index(c, feed, null));
        org.MapGet("/{project}/_packaging/{feed}/nuget/v3/index.json", (HttpContext c, string project, string feed) => Index(c, feed, project));
        org.MapGet("/_packaging/{feed}/nuget/v3/flat2/{id}/{version}/{file}", (string feed, string id, string version) => Content(feed, null, id, version));
        org.MapGet("/{project}/_packaging/{feed}/nuget/v3/flat2/{id}/{version}/{file}", (string project, string feed, string id, string version) => Content(feed, project, id, version));

        org.MapGet("/{project:guid}/_apis/build/definitions", (Guid project) => List(data.InProject(project, "pipelines", "*.*").Where(f => !f.EndsWith(".release")).Select(f => (object)new
        {
            id = data.Number(f), name = Path.GetFileNameWithoutExtension(f), type = 2, process = new { type = f.EndsWith(".yaml") ? 2 : 1 }
        })));
        // Azure DevOps serves release definitions from its separate release-management host and
        // includes environments and artifacts; here they share the organisation's host and carry
        // only an id, a name and the file's text.
        org.MapGet("/{project:guid}/_apis/release/definitions", (Guid project) => List(data.InProject(project, "pipelines", "*.release").Select(f => (object)new
        {
            id = data.Number(f), name = Path.GetFileNameWithoutExtension(f), description = data.Text(f)
        })));
        org.MapGet("/_apis/wiki/wikis", (HttpContext c) => List(data.Projects().SelectMany(p => data.InProjectFolders(p, "wikis").Select(w => (object)new
        {
            id = data.Id("wiki", w), name = Path.GetFileName(w), projectId = data.Id("project", p), remoteUrl = $"{Base(c)}/{p}/_wiki/wikis/{Path.GetFileName(w)}", type = 0
        }))));
        return app;
    }

    private static string Git(string repository, params string[] arguments)
    {
        var start = new ProcessStartInfo("git") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        start.ArgumentList.Add("-C");
        start.ArgumentList.Add(repository);
        foreach (var argument in arguments) start.ArgumentList.Add(argument);
        using var process = Process.Start(start)!;
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    private static IEnumerable<(string name, string id, string peeled)> Refs(string repository, string prefix) =>
        Git(repository, "for-each-ref", "--format=%(refname) %(objectname) %(*objectname)", prefix)
            .Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(' ')).Select(p => (p[0], p[1], p.Length > 2 && p[2] != "" ? p[2] : null));

    /// <summary>
    /// The packages of a feed folder, named &lt;Id&gt;.&lt;Version&gt;.nupkg.
    /// </summary>
    private static IEnumerable<(string id, string version, string file)> Packages(string feed) =>
        Directory.GetFiles(feed, "*.nupkg").Select(f =>
        {
            var name = Path.GetFileNameWithoutExtension(f);
            var split = System.Text.RegularExpressions.Regex.Match(name, @"^(.+?)\.(\d+(\.\d+)*(-.+)?)$");
            return (split.Groups[1].Value, split.Groups[2].Value, f);
        });
}

/// <summary>
/// The organisation's data folder and the ids derived from its names.
/// </summary>
public class DataFolder
{
    private readonly string _root;

    public DataFolder(string root)
    {
        _root = Path.GetFullPath(root);
    }

    public HashSet<string> Denied => File.Exists(Path.Combine(_root, "denied")) ? File.ReadAllLines(Path.Combine(_root, "denied")).Select(x => x.Trim()).ToHashSet() : new HashSet<string>();

    /// <summary>
    /// Azure DevOps assigns ids that stay the same when a project, repository or feed is renamed;
    /// here an id is the MD5 of the kind and the full path or name. Renaming a folder therefore
    /// changes the id, while the same name gives the same id on every start.
    /// </summary>
    public Guid Id(string kind, string name) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(kind + ":" + name)));

    /// <summary>
    /// Azure DevOps numbers definitions in order of creation; here the number comes from a hash of
    /// the file path. It always falls between 1 and 100000, because the remainder's absolute value
    /// is at most 99999 before one is added.
    /// </summary>
    public int Number(string name) => Math.Abs(BitConverter.ToInt32(MD5.HashData(Encoding.UTF8.GetBytes(name)), 0) % 100000) + 1;

    public string Text(string file) => File.Exists(file) ? File.ReadAllText(file).Trim() : null;

    public string ProjectFolder(string project) => Path.Combine(_root, "projects", project);

    public IEnumerable<string> Projects() => Directory.Exists(Path.Combine(_root, "projects")) ? Directory.GetDirectories(Path.Combine(_root, "projects")).Select(Path.GetFileName).Order() : Enumerable.Empty<string>();

    public IEnumerable<string> InProjectFolders(string project, string folder) => Directory.Exists(Path.Combine(ProjectFolder(project), folder)) ? Directory.GetDirectories(Path.Combine(ProjectFolder(project), folder)).Order() : Enumerable.Empty<string>();

    public IEnumerable<string> InProject(Guid project, string folder, string pattern) => Projects().Where(p => Id("project", p) == project)
        .Select(p => Path.Combine(ProjectFolder(p), folder)).Where(Directory.Exists).SelectMany(d => Directory.GetFiles(d, pattern)).Order();

    public IEnumerable<(string project, string path)> Repos() => Projects().SelectMany(p => InProjectFolders(p, "repos").Select(r => (p, r)));

    public string Repo(Guid id) => Repos().Select(r => r.path).FirstOrDefault(r => Id("repo", r) == id);

    public IEnumerable<(string project, string path)> Feeds() =>
        (Directory.Exists(Path.Combine(_root, "feeds")) ? Directory.GetDirectories(Path.Combine(_root, "feeds")).Select(f => ((string)null, f)) : Enumerable.Empty<(string, string)>())
        .Concat(Projects().SelectMany(p => InProjectFolders(p, "feeds").Select(f => (p, f))));

    public string Feed(Guid id) => Feeds().Select(f => f.path).FirstOrDefault(f => Id("feed", f) == id);

    public string FeedByName(string name, string project) => Feeds().FirstOrDefault(f => f.project == project && Path.GetFileName(f.path) == name).path;

    public string Attachment(Guid id) => Projects().Select(p => Path.Combine(ProjectFolder(p), "workitems")).Where(Directory.Exists)
        .SelectMany(d => Directory.GetDirectories(d)).SelectMany(Directory.GetFiles).FirstOrDefault(a => Id("attachment", a) == id);
}
