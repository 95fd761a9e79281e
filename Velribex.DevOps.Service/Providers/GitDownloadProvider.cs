/*
 * Downloads one branch or tag of a remote Git repository to local disk with LibGit2Sharp. The
 * target folder layout depends on the tag flag and the GitBranchMode. Tags go under a "tags"
 * subfolder. Non-tag branches go either to a shared "code" folder or to a per-branch folder under
 * "branches". Every clone authenticates through one credentials handler that sends the personal
 * access token as the password. After the download, the first "*_git2_*" subfolder found directly
 * under the target folder, if there is one, is deleted.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Core.Helpers;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using LibGit2Sharp;
using LibGit2Sharp.Handlers;
using IRepository = Velribex.DevOps.Core.Contracts.IRepository;

namespace Velribex.DevOps.Service.Providers
{
    public class GitDownloadProvider : IGitDownloadProvider
    {
        /// <summary>
        /// Apart from the initial one-millisecond delay, every Git and file call in this method is
        /// synchronous and blocks the calling thread until the clone or checkout finishes.
        /// </summary>
        public async Task CheckoutGitRepoBranchesAsync(IRepository repo, IBranch branch, string outputLocation, GitBranchMode branchMode, string personalAccessToken, string username, string emailAddress, CancellationToken cancellationToken = default)
        {
            await Task.Delay(1);
            // Ensures the root output folder exists before any target path under it is used.
            if (!Directory.Exists(outputLocation))
            {
                Directory.CreateDirectory(outputLocation);
            }
            // The callback ignores the URL and the requested credential types and always answers
            // with the token as the password, so one handler serves every clone below.
            var credHandler = new CredentialsHandler(((url, usernameFromUrl, types) => new UsernamePasswordCredentials { Password = personalAccessToken, Username = "username" }));
            var signature = new Signature(new Identity(username, emailAddress), DateTimeOffset.Now);
            var pullOptions = new PullOptions
            {
                FetchOptions = new FetchOptions()
            };

            pullOptions.FetchOptions.CredentialsProvider = credHandler;

            // Tags bypass branchMode entirely and each gets its own folder, e.g. outputLocation
            // "C:\out" and tag "v1.2" give "C:\out\tags\v1.2".
            if (branch.IsTag)
            {
                var tagName = branch.Name;
                var tagBaseNamePath = Path.Combine(Path.Combine(outputLocation, "tags"), tagName);
                // Cloning without a checkout leaves the working tree to be filled by the explicit
                // tag checkout after the clone.
                var cloneOptions = new CloneOptions
                {
                    FetchOptions = { CredentialsProvider = credHandler },
                    Checkout = false
                };

                // Any earlier download of the same tag is wiped, so the clone always targets an
                // empty folder.
                if (Directory.Exists(tagBaseNamePath))
                {
                    FileHelper.ForceDeleteDirectory(tagBaseNamePath);
                }

                Console.WriteLine($"Cloning {repo.Name} - Tag: {tagName}");
                Repository.Clone(repo.WebUrl, tagBaseNamePath, cloneOptions);

                // Checking out by tag name moves HEAD to the tagged commit; the using block
                // releases the repository handle before the folder scan below.
                using (var workingRepo = new Repository(tagBaseNamePath))
                {
                    // Tag Checkout
                    Commands.Checkout(workingRepo, tagName);
                }

                // Only the top level of the clone folder is searched and only the first match is
                // removed; Directory.Delete without the recursive flag succeeds only on an empty
                // directory.
                var dirs = Directory.GetDirectories(tagBaseNamePath, "*_git2_*");

                if (dirs.Any())
                {
                    Directory.Delete(dirs.First());
                }

            }
            else
            {

                switch (branchMode)
                {
                    case GitBranchMode.Checkout_All_Branches:
                        var defaultBranchName = repo.GetDefaultBranchName(); // all active work items are to be on the default branch
                        // Every non-tag branch in this mode shares one working copy, e.g.
                        // outputLocation "C:\out" gives "C:\out\code".
                        var defaultActiveBranchNamePath = Path.Combine(outputLocation, "code");

                        var activeOptions = new CloneOptions
                        {
                            FetchOptions = { CredentialsProvider = credHandler },
                            BranchName = defaultBranchName
                        };

                        // The existing clone is rebuilt only when the default branch itself is
                        // requested. A request for any other branch reuses whatever the folder
                        // holds, which may be a branch switched to by an earlier call.
                        if (Directory.Exists(defaultActiveBranchNamePath))
                        {
                            if (branch.Name.Equals(defaultBranchName))
                            {
                                FileHelper.ForceDeleteDirectory(defaultActiveBranchNamePath);
                                Console.WriteLine($"Cloning {repo.Name} - branch: {defaultBranchName}");
                                Repository.Clone(repo.WebUrl, defaultActiveBranchNamePath, activeOptions);
                            }
                            else
                            {
                                // do not download another branch, it should be the same code as the main branch
                            }

                        }
                        else
                        {
                            Console.WriteLine($"Cloning {repo.Name} - branch: {defaultBranchName}");
                            Repository.Clone(repo.WebUrl, defaultActiveBranchNamePath, activeOptions);
                        }

                        if (!branch.Name.Equals(defaultBranchName)) // if the main branch does not match this branch, try to checkout to the artifact build.
                        {
                            using (var workingRepo = new Repository(defaultActiveBranchNamePath))
                            {
                                Console.WriteLine($"Checking out {repo.Name}  - branch: {branch.Name}");
                                var branches = workingRepo.Branches;
                                var tags = workingRepo.Tags;
                                Branch local = null;

                                // Names are matched case-insensitively against friendly names,
                                // e.g. "feature/x" matches a local "feature/x" or the
                                // remote-tracking "origin/feature/x"; the remote is always looked
                                // up under origin.
                                string headName = branch.Name ?? "";
                                string originName = $"origin/{branch.Name}"; // remote origin pointer
                                local = branches.FirstOrDefault(x => x.FriendlyName.Equals(headName, StringComparison.OrdinalIgnoreCase));
                                var originBranch = branches.FirstOrDefault(x => x.FriendlyName.Equals(originName, StringComparison.OrdinalIgnoreCase));

                                // A branch with no remote-tracking counterpart aborts the whole
                                // call, even when a local branch of that name exists.
                                if(originBranch == null)
                                {
                                    throw new Exception($"Branch {branch.Name} not a valid branch for repo {repo.Name}");
                                }

                                // The head pointer is not pointing to the local pointer, recreate a local one
                                if (local == null)
                                {
                                    // The new local branch starts at the commit the
                                    // remote-tracking branch points to; an existing local branch
                                    // is used as it is.
                                    local = workingRepo.CreateBranch(branch.Name, originBranch.Tip);
                                }

                                // Branch Checkout
                                Commands.Checkout(workingRepo, local);
                            }
                        }

                        // Runs whether or not a clone happened during this call.
                        var activeDirs = Directory.GetDirectories(defaultActiveBranchNamePath, "*_git2_*");

                        if (activeDirs.Any())
                        {
                            Directory.Delete(activeDirs.First());
                        }
                        break;

                    // Ignores the requested branch name and always replaces the "code" folder with
                    // a fresh clone of the default branch.
                    case GitBranchMode.Default_Branch_Only:
                        var defaultBranchOnlyName = repo.GetDefaultBranchName(); // all active work items are to be on the default branch
                        var defaultBranchOnlyNamePath = Path.Combine(outputLocation, "code");

                        var bOnlyOptions = new CloneOptions
                        {
                            FetchOptions = { CredentialsProvider = credHandler },
                            BranchName = defaultBranchOnlyName
                        };

                        if (Directory.Exists(defaultBranchOnlyNamePath))
                        {
                            FileHelper.ForceDeleteDirectory(defaultBranchOnlyNamePath);
                        }

                        Console.WriteLine($"Cloning {repo.Name} - branch: {defaultBranchOnlyName}");
                        Repository.Clone(repo.WebUrl, defaultBranchOnlyNamePath, bOnlyOptions);

                        var bDirs = Directory.GetDirectories(defaultBranchOnlyNamePath, "*_git2_*");

                        if (bDirs.Any())
                        {
                            Directory.Delete(bDirs.First());
                        }
                        break;

                    // Any mode other than Store_Branches_In_A_Seperate_Folder does nothing for non-tag branches.
                    default:
                        // Each branch gets its own clone checked out at that branch, e.g.
                        // "C:\out\branches\dev" for branch "dev"; a name containing slashes yields
                        // nested folders.
                        if (branchMode == GitBranchMode.Store_Branches_In_A_Seperate_Folder)   
                        {
                            var branchName = branch.Name;
                            var baseNamePath = Path.Combine(Path.Combine(outputLocation, "branches"), branchName);
                            var cloneOptions = new CloneOptions
                            {
                                FetchOptions = { CredentialsProvider = credHandler },
                                BranchName = branchName
                            };

                            if (Directory.Exists(baseNamePath))
                            {
                                FileHelper.ForceDeleteDirectory(baseNamePath);
                            }

                            Console.WriteLine($"Cloning {repo.Name} - branch: {branchName}");
                            Repository.Clone(repo.WebUrl, baseNamePath, cloneOptions);

                            var dirs = Directory.GetDirectories(baseNamePath, "*_git2_*");

                            if (dirs.Any())
                            {
                                Directory.Delete(dirs.First());
                            }
                        }

                        break;

                }
            }
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
