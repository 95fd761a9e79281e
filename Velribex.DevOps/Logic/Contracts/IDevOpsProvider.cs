/*
 * Declares what a backup needs from a DevOps host. Flags say which areas the host can supply,
 * queries return local entities, and downloads return streams or write files.
 */
using System.IO;
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities;
using WR.AzureDevOps.Services.Client.Models;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// Reads an organisation from its DevOps server.
/// </summary>
public interface IDevOpsProvider : IDisposable
{
    /// <summary>
    /// One flag per area. An implementation reports an area it cannot supply with false, as the
    /// Azure provider does for extensions.
    /// </summary>
    bool EnableRepos { get; }
    bool EnableBoards { get; }
    bool EnableArtifacts { get; }
    bool EnableWiki { get; }
    bool EnablePipeLines { get; }
    bool EnableExtensions { get; }

    Task<IEnumerable<Project>> FindProjectsAsync();
    Task<IEnumerable<Repository>> FindGitRepostitoriesAsync(IProject project);
    /// <summary>
    /// Covers many projects in one call instead of calling the single-project overload for each.
    /// </summary>
    Task<IEnumerable<Repository>> FindGitRepostitoriesAsync(IEnumerable<IProject> projects);
    Task<List<Branch>> FindGitBranchesAsync(IRepository repo);
    Task<IEnumerable<Branch>> FindGitTagsAsync(IRepository repo);
    /// <summary>
    /// The returned stream is the caller's to read and dispose.
    /// </summary>
    Task<Stream> DownloadGitRepoZipFile(IRepository repo, string branchName, string outputPath, CancellationToken cancellationToken);
    Task<Stream> DownloadGitRepoTagZipFile(IRepository repo, string tagName, string outputPath, CancellationToken cancellationToken);
    Task<IEnumerable<WorkItemType>> FindWorkItemTypesAsync(IProject project);
    Task<IEnumerable<IAgileWorkItem>> FindWorkItemsAsync(IEnumerable<IWorkItemType> types, IProject project, IOrganisation organisation);
    Task<Stream> GetAttachmentContentAsync(Guid id, string fileName, bool download);
    Task<IEnumerable<AvailableFeed>> FetchAvailableFeedsAsync();
    /// <summary>
    /// Returns the packages together with the feed's package base address, which may be null.
    /// </summary>
    Task<(IEnumerable<Package>, string)> FindFeedArtifactsAsync(IArtifactFeed feed);
    Task DownloadPackageAsync(string url, string destinationPath);
    Task<IEnumerable<ProjectPipeline>> FindPipelinesAsync(IProject project);
    Task<IEnumerable<ProjectWiki>> FindWikisAsync(IEnumerable<IProject> projects, bool includeCodeWikis);
}
