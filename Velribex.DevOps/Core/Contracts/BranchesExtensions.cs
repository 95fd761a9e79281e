/*
 * Finds a repository's default branch among its branches. Every "refs/heads/" part is removed from
 * the default reference, so "refs/heads/main" becomes "main". FindDefaultBranch then returns the
 * first branch whose Name matches that exactly, with case counting. It returns null for a null or
 * empty list, or when no branch matches.
 */
using System.Linq;

namespace Velribex.DevOps.Core.Contracts
{
    public  static class BranchesExtensions
    {
        public static T FindDefaultBranch<T>(this IEnumerable<IBranch> branches, IRepository repo) where T : class, IBranch
        {
            if (branches == null || !branches.Any())
		    {
			    return null;
		    }

            var defName = repo.GetDefaultBranchName();
            if (defName.Contains("refs/heads/"))
            {
                defName = defName.Replace("refs/heads/", "");
            }

		    return (T)(branches.FirstOrDefault(x => x.Name.Equals(defName)));
        }

        public static string GetDefaultBranchName(this IRepository repo)
        {
            var defName = repo.DefaultBranchName;
            if (defName.Contains("refs/heads/"))
            {
                defName = defName.Replace("refs/heads/", "");
            }

            return defName;
        }
    }
}
