/*
 * Maps GitRepository objects from the TeamFoundation web API to local Repository records, always
 * of type Git. A repository's local project id either comes from the caller or is found by
 * matching its ProjectReference.Id against the RemoteId of known local projects.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.TeamFoundation.SourceControl.WebApi
{
    public static class RepositoryExtensions
    {
        public static Repository ToLocal(this GitRepository repo, int projectId)
        {
            var results = new Repository();
            results.ProjectId = projectId;
            results.Name = repo.Name;
            // RemoteId holds the remote repository id, while ProjectId is the local project key
            // passed in.
            results.RemoteId = repo.Id;
            results.Type = Velribex.DevOps.Entities.Enums.RepositoryType.Git;
            results.DefaultBranchName = repo.DefaultBranch;
            results.Url = repo.Url;
            results.WebUrl = repo.WebUrl;
            return results;
        }

        public static List<Repository> ToLocal(this IEnumerable<GitRepository> items, int projectId)
        {
            List<Repository> results = new List<Repository>();
            foreach (GitRepository item in items)
            {
                results.Add(item.ToLocal(projectId));
            }
            return results;
        }

        public static List<Repository> ToLocal(this IEnumerable<GitRepository> items, IEnumerable<IProject> projects)
        {
            List<Repository> results = new List<Repository>();
            foreach (GitRepository item in items)
            {
                // Projects are searched once per repository, and the first project with a matching
                // RemoteId is used.
                IProject local=  projects.FirstOrDefault(x=>x.RemoteId==item.ProjectReference.Id);
                // A repository whose project has no local match is dropped, so the result can be
                // shorter than items.
                if (local != null)
                {
                    results.Add(item.ToLocal(local.Id));
                }
               
            }
            return results;
        }
    }
}
