/*
 * Maps TeamFoundation Git data to local Branch records tied to a repository id. Branch stats give
 * a name and a commit id, while refs give a stripped name, a URL, a tag flag and a commit id. The
 * list overloads call the single-item maps in source order and return a new list, which is empty
 * for empty input.
 */
using Velribex.DevOps.Entities;
using System.Collections.Generic;

namespace Microsoft.TeamFoundation.SourceControl.WebApi
{
    public static class BranchExtensions 
    {
        public static Branch ToLocal(this GitBranchStats branchStats, int repositoryId)
        {
            var results= new Branch();
            results.RepositoryId = repositoryId;
            results.Name = branchStats.Name;
            // Commit must not be null, or reading CommitId throws.
            results.CurrentCommitId = branchStats.Commit.CommitId;
            return results;
        }

        public static Branch ToLocal(this GitRef repoBranch, bool isTag, int repositoryId)
        {
            var results = new Branch();
            results.RepositoryId = repositoryId;
            // The "refs/tags/" and "refs/heads/" prefixes are stripped, so names match those from
            // the branch stats.
            results.Name = repoBranch.Name.Replace("refs/tags/", string.Empty).Replace("refs/heads/", string.Empty);           
            results.IsTag = isTag;
            results.Url = repoBranch.Url;
            // PeeledObjectId is preferred so that an annotated tag resolves to the commit it tags,
            // and ObjectId is the fallback when no peeled id is present.
            results.CurrentCommitId = repoBranch.PeeledObjectId;
            if (string.IsNullOrWhiteSpace(results.CurrentCommitId))
            {
                results.CurrentCommitId = repoBranch.ObjectId;
            }
            return results;
        }

        public static List<Branch> ToLocal(this IEnumerable<GitBranchStats> branches, int repositoryId)
        {
            List<Branch> results = new List<Branch>();
            foreach (GitBranchStats item in branches)
            {
                results.Add(item.ToLocal(repositoryId));
            }
            return results;
        }

        /// <summary>
        /// isTag applies to every ref in the list and defaults to false, so a call that leaves it
        /// out marks all of them as branches.
        /// </summary>
        public static List<Branch> ToLocal(this IEnumerable<GitRef> tags, int repositoryId, bool isTag = false)
        {
            List<Branch> results = new List<Branch>();
            foreach (GitRef item in tags)
            {
                results.Add(item.ToLocal(isTag, repositoryId));
            }
            return results;
        }
    }
}
