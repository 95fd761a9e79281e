// Replacement for Microsoft.TeamFoundation.SourceControl.WebApi (not served by any registry): the
// git types of the Azure DevOps REST API that the program reads.
using System;

namespace Microsoft.TeamFoundation.SourceControl.WebApi
{
    public class TeamProjectReference
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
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
