/*
 * Implements the DevOps provider for Azure DevOps. One VssConnection, built in the constructor
 * from the organisation's URL and token, hands out typed REST clients for projects, Git, work
 * items, packaging feeds, builds, releases and wikis. Every query and download goes through
 * CallAsync, so a 403 from any area becomes a PATPermissionDeniedException naming that area.
 * Results are mapped onto the program's entities and tagged with local project, repository or
 * organisation ids. Stream results are returned to the caller, while DownloadPackageAsync writes
 * its stream to a file itself. The shared connection is released in Dispose.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Core.Exceptions;
using Velribex.DevOps.Core.Models.WorkItems;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Logic.Models;
using Microsoft.TeamFoundation.Build.WebApi;
using Microsoft.TeamFoundation.Core.WebApi;
using Microsoft.TeamFoundation.SourceControl.WebApi;
using Microsoft.TeamFoundation.Wiki.WebApi;
using Microsoft.TeamFoundation.WorkItemTracking.WebApi;
using Microsoft.VisualStudio.Services.Common;
using Microsoft.VisualStudio.Services.ReleaseManagement.WebApi;
using Microsoft.VisualStudio.Services.WebApi;
using WR.AzureDevOps.Services.Client;
using WR.AzureDevOps.Services.Client.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velribex.DevOps.Logic
{
    /// <summary>
    /// Reads an Azure DevOps organisation, hosted or on a server, through its REST API with the
    /// organisation's personal access token.
    /// </summary>
    internal class AzureDevOpsProvider : IDevOpsProvider
    {
        /// <summary>
        /// The organisation passed in at construction. Its Id is stamped on projects and feeds, and
        /// it is carried in every permission error.
        /// </summary>
        private readonly IOrganisation _organisation;
        /// <summary>
        /// One connection for the provider's lifetime. Each method asks it for the client it needs,
        /// and Dispose closes it.
        /// </summary>
        private readonly VssConnection _connection;

        /// <summary>
        /// Repos, boards, artifacts, wiki and pipelines are reported as available for Azure DevOps;
        /// extensions are reported as not available.
        /// </summary>
        public bool EnableRepos => true;
        public bool EnableBoards => true;
        public bool EnableArtifacts => true;
        public bool EnableWiki => true;
        public bool EnablePipeLines => true;
        public bool EnableExtensions => false;

        public AzureDevOpsProvider(IOrganisation organisation)
        {
            _organisation = organisation;
            // Uses basic authentication with an empty user name and the PAT as the password, the
            // form Azure DevOps accepts for personal access tokens. The URL must be an absolute
            // URI, or the Uri constructor throws.
            _connection = new VssConnection(new Uri(organisation.Url), new VssBasicCredential(string.Empty, organisation.PAT));
        }

        /// <summary>
        /// A refused token is passed on as it is; an area the token may not read becomes a
        /// PATPermissionDeniedException.
        /// </summary>
        private async Task<T> CallAsync<T>(string area, string type, Func<Task<T>> call)
        {
            try
            {
                // The call is awaited inside the try block so that a 403 raised by the
                // asynchronous part of the request is caught here. Returning the task unawaited
                // would let that 403 escape unwrapped.
                return await call();
            }
            catch (VssServiceException ex) when (ex.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                // The service exception is kept as the inner exception, and the area and type say
                // which permission was missing, for example "Code" and "Read".
                throw new PATPermissionDeniedException(_organisation, area, type, ex);
            }
        }

        public async Task<IEnumerable<Project>> FindProjectsAsync()
        {
            var projects = await CallAsync("Projects", "Read", () => _connection.GetClient<ProjectHttpClient>().GetProjects());
            // The state is cast through int, so the local ProjectState enum must keep the server's
            // numeric values; a server state with value 1 becomes the local member whose value is
            // 1.
            return projects.Select(x => new Project
            {
                OrganisationId = _organisation.Id,
                RemoteId = x.Id,
                Name = x.Name,
                Description = x.Description,
                Abbreviation = x.Abbreviation,
                Url = x.Url,
                RemoteState = (Entities.Enums.ProjectState)(int)x.State
            }).ToList();
        }

        public async Task<IEnumerable<Repository>> FindGitRepostitoriesAsync(IProject project)
        {
            // Asks only for this project's repositories, and ToLocal links them to the local
            // project id.
            var repos = await CallAsync("Code", "Read", () => _connection.GetClient<GitHttpClient>().GetRepositoriesAsync(project.RemoteId));
            return repos.ToLocal(project.Id);
        }

        public async Task<IEnumerable<Repository>> FindGitRepostitoriesAsync(IEnumerable<IProject> projects)
        {
            // Makes one request for all repositories in the organisation rather than one per
            // project, and ToLocal receives the whole project list to relate them.
            var repos = await CallAsync("Code", "Read", () => _connection.GetClient<GitHttpClient>().GetRepositoriesAsync());
            return repos.ToLocal(projects);
        }

        public async Task<List<Branch>> FindGitBranchesAsync(IRepository repo)
        {
            var branches = await CallAsync("Code", "Read", () => _connection.GetClient<GitHttpClient>().GetBranchesAsync(repo.RemoteId));
            return branches.ToLocal(repo.Id);
        }

        public async Task<IEnumerable<Branch>> FindGitTagsAsync(IRepository repo)
        {
            // Tags are requested as refs under the "tags" filter and returned as Branch objects.
            // ToLocal is called with an extra true argument that the branch mapping above does not
            // pass.
            var tags = await CallAsync("Code", "Read", () => _connection.GetClient<GitHttpClient>().GetRefsAsync(repo.RemoteId, "tags"));
            return tags.ToLocal(repo.Id, true);
        }

        public Task<Stream> DownloadGitRepoZipFile(IRepository repo, string branchName, string outputPath, CancellationToken cancellationToken)
        {
            // Fetches the repository content at the branch head as a zip. The stream goes back to
            // the caller, who owns it and must dispose it.
            return CallAsync("Code", "Read", () => _connection.GetClient<GitHttpClient>().GetItemZipAsync(repo.RemoteId, branchName, GitVersionType.Branch));
        }

        public Task<Stream> DownloadGitRepoTagZipFile(IRepository repo, string tagName, string outputPath, CancellationToken cancellationToken)
        {
            // Works like the branch download, but the name is resolved as a tag. A branch and a
            // tag with the same name can therefore give different archives.
            return CallAsync("Code", "Read", () => _connection.GetClient<GitHttpClient>().GetItemZipAsync(repo.RemoteId, tagName, GitVersionType.Tag));
        }

        public async Task<IEnumerable<Entities.WorkItemType>> FindWorkItemTypesAsync(IProject project)
        {
            var types = await CallAsync("Work Items", "Read", () => _connection.GetClient<WorkItemTrackingHttpClient>().GetWorkItemTypesAsync(project.RemoteId));
            // Each type is tied to the local project id. Its form XML is kept as it came from the
            // server.
            return types.Select(x => new Entities.WorkItemType
            {
                ProjectId = project.Id,
                Name = x.Name,
                Description = x.Description,
                Color = x.Color,
                IsDisabled = x.IsDisabled,
                XmlForm = x.XmlForm,
                Url = x.Url
            }).ToList();
        }

        /// <summary>
        /// Only the work items changed since the organisation's last work item backup, and closed
        /// ones only when the organisation includes them; files attached to an item become its
        /// attachments.
        /// </summary>
        public async Task<IEnumerable<IAgileWorkItem>> FindWorkItemsAsync(IEnumerable<IWorkItemType> types, IProject project, IOrganisation organisation)
        {
            // The filtering is done by the client call, not here: it receives the type names, the
            // last sync point and the closed-items flag.
            var items = await CallAsync("Work Items", "Read", () => _connection.GetClient<WorkItemTrackingHttpClient>()
                .GetWorkItemsAsync(project.RemoteId, types.Select(x => x.Name), organisation.LastWorkItemSync, organisation.IncludeClosedWorkITems));

            // Returns null for a field the item lacks. A present value is converted with the
            // invariant culture, so numbers and dates read the same on any machine's locale.
            string Field(Microsoft.TeamFoundation.WorkItemTracking.WebApi.Models.WorkItem item, string name) =>
                item.Fields.TryGetValue(name, out var value) ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : null;

            // Fields are read by their reference names. Attachments are the relations of kind
            // AttachedFile, and each attachment id is the text after the last '/' of the relation
            // URL: ".../attachments/abc" gives "abc", and a URL with no '/' is kept whole. A
            // missing creation date becomes DateTime.MinValue.
            return items.Select(x => (IAgileWorkItem)new AgileWorkItem
            {
                // The numeric id is stored as text, so 42 becomes "42".
                Id = x.Id.ToString(),
                Title = Field(x, "System.Title"),
                Description = Field(x, "System.Description"),
                Type = Field(x, "System.WorkItemType"),
                Category = Field(x, "System.AreaPath"),
                State = Field(x, "System.State"),
                Reason = Field(x, "System.Reason"),
                CreatedDate = x.Fields.TryGetValue("System.CreatedDate", out var created) ? Convert.ToDateTime(created, System.Globalization.CultureInfo.InvariantCulture) : DateTime.MinValue,
                Attachments = x.Relations.Where(r => r.Rel == "AttachedFile").Select(r => new AgileItemAttachment
                {
                    RemoteId = r.Url.Substring(r.Url.LastIndexOf('/') + 1),
                    FileName = r.Attributes.TryGetValue("name", out var name) ? Convert.ToString(name) : null,
                    Type = AgileItemAttachmentType.Embedded
                }).ToList()
            }).ToList();
        }

        public Task<Stream> GetAttachmentContentAsync(Guid id, string fileName, bool download)
        {
            // Passes the download flag straight to the client; the returned stream belongs to the
            // caller.
            return CallAsync("Work Items", "Read", () => _connection.GetClient<WorkItemTrackingHttpClient>().GetAttachmentContentAsync(id, fileName, download));
        }

        public async Task<IEnumerable<AvailableFeed>> FetchAvailableFeedsAsync()
        {
            var feeds = await CallAsync("Packaging", "Read", () => _connection.GetClient<FeedHttpClient>().GetFeedsAsync());
            // A feed with no project gets null ProjectId and ProjectName, which marks it as an
            // organisation-level feed rather than a project one.
            return feeds.Select(x => new AvailableFeed
            {
                OrganisationId = _organisation.Id,
                RemoteID = x.Id,
                Name = x.Name,
                Url = x.Url,
                Description = x.Description,
                ProjectId = x.Project?.Id.ToString(),
                ProjectName = x.Project?.Name
            }).ToList();
        }

        /// <summary>
        /// The feed's packages, and the package base address read from its NuGet v3 service index.
        /// </summary>
        public async Task<(IEnumerable<Package>, string)> FindFeedArtifactsAsync(IArtifactFeed feed)
        {
            // One client serves both requests below.
            var client = _connection.GetClient<FeedHttpClient>();
            var packages = await CallAsync("Packaging", "Read", () => client.GetPackagesAsync(feed.RemoteID));
            // Reads the service index from the feed's own URL. This is a second request, so it
            // needs the same packaging permission again.
            var serviceIndex = await CallAsync("Packaging", "Read", () => client.GetServiceIndexAsync<ServiceDetails>(feed.Url));
            // Trailing slashes are trimmed, so ".../v3/flat2/" becomes ".../v3/flat2". If the
            // lookup gives null or the resource has no Id, the address is null.
            return (packages, serviceIndex["PackageBaseAddress/3.0.0"]?.Id?.TrimEnd('/'));
        }

        public async Task DownloadPackageAsync(string url, string destinationPath)
        {
            // The content stream and the file are both disposed when the method ends, whether the
            // copy succeeds or throws.
            using var content = await CallAsync("Packaging", "Read", () => _connection.GetClient<FeedHttpClient>().GetPackageContentAsync(url));
            // FileMode.Create overwrites any file already at destinationPath.
            using var file = new FileStream(destinationPath, FileMode.Create);
            await content.CopyToAsync(file);
        }

        public async Task<IEnumerable<ProjectPipeline>> FindPipelinesAsync(IProject project)
        {
            // Build definitions and release definitions come from two services, each checked for
            // its own Read permission. Without Release access the whole call fails even after the
            // builds were read.
            var builds = await CallAsync("Build", "Read", () => _connection.GetClient<BuildHttpClient>().GetFullDefinitionsAsync(project.RemoteId));
            var releases = await CallAsync("Release", "Read", () => _connection.GetClient<ReleaseHttpClient>().GetReleaseDefinitionsAsync(project.RemoteId));
            // Build pipelines come first in the result, followed by release pipelines.
            return builds.ToLocal(project).Concat(releases.ToLocal(project)).ToList();
        }

        /// <summary>
        /// The wikis of the given projects; code wikis, published from a repository, only when
        /// asked for.
        /// </summary>
        public async Task<IEnumerable<ProjectWiki>> FindWikisAsync(IEnumerable<IProject> projects, bool includeCodeWikis)
        {
            // Fetches every wiki in the organisation in one request and filters the result
            // locally.
            var wikis = await CallAsync("Wiki", "Read", () => _connection.GetClient<WikiHttpClient>().GetAllWikisAsync());
            // Wikis of projects not in the given list are dropped. The URL prefers RemoteUrl and
            // falls back to Url, and any type other than ProjectWiki is stored as Code.
            return wikis.Where(x => includeCodeWikis || x.Type == Microsoft.TeamFoundation.Wiki.WebApi.WikiType.ProjectWiki)
                .Select(x => (wiki: x, project: projects.FirstOrDefault(p => p.RemoteId == x.ProjectId)))
                .Where(x => x.project != null)
                .Select(x => new ProjectWiki
                {
                    RemoteId = x.wiki.Id,
                    ProjectId = x.project.Id,
                    Name = x.wiki.Name,
                    Url = x.wiki.RemoteUrl ?? x.wiki.Url,
                    Type = x.wiki.Type == Microsoft.TeamFoundation.Wiki.WebApi.WikiType.ProjectWiki ? Entities.Enums.WikiType.Project : Entities.Enums.WikiType.Code
                }).ToList();
        }

        public void Dispose()
        {
            // Closes the shared connection, after which none of the provider's calls can be made.
            _connection.Dispose();
        }
    }
}
