// Replacement for Microsoft.TeamFoundation.SourceControl.WebApi (not served by any registry): the
// git types of the Azure DevOps REST API that the program reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.TeamFoundation.Core.WebApi;
using Microsoft.VisualStudio.Services.WebApi;

namespace Microsoft.TeamFoundation.SourceControl.WebApi
{
    /// <summary>
    /// This lacks the library's Commit member, so a version can only be named as a branch or a tag.
    /// </summary>
    public enum GitVersionType
    {
        Branch,
        Tag
    }

    public class GitHttpClient : VssHttpClientBase
    {
        public GitHttpClient(VssConnection connection) : base(connection, "git")
        {
        }

        public Task<List<GitRepository>> GetRepositoriesAsync(Guid? project = null) =>
            GetListAsync<GitRepository>(project.HasValue ? $"{project}/_apis/git/repositories" : "_apis/git/repositories");

        public Task<List<GitBranchStats>> GetBranchesAsync(Guid repositoryId) =>
            GetListAsync<GitBranchStats>($"_apis/git/repositories/{repositoryId}/stats/branches");

        /// <summary>
        /// The filter is required here: a null filter makes Uri.EscapeDataString throw, whereas the
        /// library's optional filter returns all refs.
        /// </summary>
        public Task<List<GitRef>> GetRefsAsync(Guid repositoryId, string filter) =>
            GetListAsync<GitRef>($"_apis/git/repositories/{repositoryId}/refs?filter={Uri.EscapeDataString(filter)}");

        /// <summary>
        /// The files of the branch or tag as a zip archive.
        /// </summary>
        public Task<Stream> GetItemZipAsync(Guid repositoryId, string version, GitVersionType versionType) =>
            GetStreamAsync($"_apis/git/repositories/{repositoryId}/items?path=/&versionDescriptor.version={Uri.EscapeDataString(version)}&versionDescriptor.versionType={versionType.ToString().ToLowerInvariant()}&$format=zip&download=true");
    }

    public class GitRepository
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DefaultBranch { get; set; }
        public string Url { get; set; }
        public string WebUrl { get; set; }
        public string RemoteUrl { get; set; }
        public TeamProjectReference ProjectReference { get; set; }
    }

    public class GitCommitRef
    {
        public string CommitId { get; set; }
    }

    public class GitBranchStats
    {
        public string Name { get; set; }
        public GitCommitRef Commit { get; set; }
    }

    public class GitRef
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string ObjectId { get; set; }
        public string PeeledObjectId { get; set; }
    }
}
