/*
 * Copies one organisation from a DevOps service into a folder tree under the configured output
 * folder, and records progress in nested backup records. BackupAsync builds a single provider for
 * the organisation and fetches its artifact feeds once. It then visits each project in turn,
 * running repositories, work items, project feeds and, behind a settings flag, wiki and pipelines.
 * Organisation-level feeds are handled last. Each level follows the same record pattern:
 * StartBackupAsync returns an id, then either CompleteBackupAsync and UpdateStatisticsAsync run,
 * or FailBackupAsync does. The child ids nest, for example backupId to projectBackupId to
 * repoBackupId to branchBackupId. Failures become strings in a TaskResult, so one failing step
 * does not stop later steps or later projects. Names that come from the remote service are joined
 * to disk paths through CombineWithinFolder.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Logic.Repositories;
using Velribex.DevOps.Service.Contracts;
using Velribex.DevOps.Service.Helpers;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.IO;

namespace Velribex.DevOps.Service.Providers.Tasks
{
    /// <summary>
    /// Responsible for handling the backup of an entire organisation
    /// </summary>
    internal class BackupOrganisationTask : TaskBase, IOrganisationBackupManager
    {
        #region Dependancies

        private readonly IBranchRepository _branchRepo;
        private readonly ISettingsRepository _settingsRepository;
        private readonly IFeedRepository _feedRepository;
        private readonly IWorkItemRespository _workItemRespository;
        private readonly IRepoRepository _repoRepository;
        private readonly IProjectsRepository _projectsRepository;
        private readonly IOrganisationRepository _organisationRepository;
        /// <summary>
        /// Builds the per-organisation provider in BackupAsync. Every helper in this class receives
        /// that one provider instance rather than building its own.
        /// </summary>
        private readonly IDevOpsProviderFactory _devOpsfactory;
        /// <summary>
        /// Used only once, after every project has run, to refresh the statistics of the overall
        /// backup identified by backupId.
        /// </summary>
        private readonly IBackupManager _backupManager;
        /// <summary>
        /// Owns the project-level record. The id returned by its StartBackupAsync is the parent id
        /// for repository and work item records of that project.
        /// </summary>
        private readonly IProjectBackupManager _projectBackupManager;
        /// <summary>
        /// Owns the per-repository records, each started under a projectBackupId. The storage mode
        /// is passed in when a record starts.
        /// </summary>
        private readonly IProjectRepositoryBackupManager _repositoryBackupManager;
        /// <summary>
        /// Owns the per-branch and per-tag records, each started under a repoBackupId.
        /// </summary>
        private readonly IRepoBranchBackupManager _branchBackupManager;
        /// <summary>
        /// Owns the per-feed records. These are started against the overall backupId, not a project
        /// id, for both project and organisation feeds.
        /// </summary>
        private readonly IFeedBackupManager _feedBackupManager;

        #endregion

        /// <summary>
        /// Stores the injected services only. Some other services are resolved later through
        /// ServiceHost at the point of use: the configuration helper, the git download provider,
        /// the feed artifact manager and the work item managers.
        /// </summary>
        public BackupOrganisationTask(ILoggingService<BackupOrganisationTask> logservice,
            IBranchRepository branchRepository, ISettingsRepository settingsRepository,
            IFeedRepository feedRepository, IWorkItemRespository workItemRespository, IRepoRepository repoRepository,
            IProjectsRepository projectsRepository,  IOrganisationRepository organisationRepository, 
            IDevOpsProviderFactory devOpsfactory, IBackupManager backupManager,
            IProjectBackupManager projectBackupManager, IProjectRepositoryBackupManager repositoryBackupManager,
            IRepoBranchBackupManager branchBackupManager, IFeedBackupManager feedBackupManager) : base(logservice)
        {
            _branchRepo = branchRepository;
            _settingsRepository = settingsRepository;
            _feedRepository = feedRepository;
            _workItemRespository = workItemRespository;
            _repoRepository = repoRepository;
            _projectsRepository = projectsRepository;
            _organisationRepository = organisationRepository;
            _devOpsfactory = devOpsfactory;
            _backupManager = backupManager;
            _projectBackupManager = projectBackupManager;
            _repositoryBackupManager = repositoryBackupManager;
            _branchBackupManager = branchBackupManager;
            _feedBackupManager = feedBackupManager;
        }

        /// <summary>
        /// Back up the current organisation.
        /// </summary>
        /// <param name="organisation">The organisation to backup</param>
        /// <param name="backupId">The base id for the backup</param>
        /// <returns>The result of the backup, including any error messages.</returns>
        public async Task<TaskResult> BackupAsync(Organisation organisation, int backupId, ProductEdition edition)
        {
            // Collects every error string from every step for this organisation. Steps add to it
            // and carry on, so the caller receives all failures together instead of just the first
            // one.
            var result = new TaskResult();
            // The project list is filtered by organisation id and by the product edition. The
            // edition is used nowhere else in this method.
            var projects = await _projectsRepository.FindProjectsAsync(organisation.Id,edition );
            await Logger.LogEventAsync(LogEntryType.Information, $"Processing {organisation.Name} - {DateTimeOffset.Now}");
            // Resolved at call time from the service host. Its Settings.OutputFolder is the root
            // under which every organisation gets its own folder.
            var configHelper = ServiceHost.GetRequiredService<IConfigurationHelper>();
            // For an output folder of "D:\Backups" and an organisation named "MyOrg", the result
            // is "D:\Backups\MyOrg". Every project, repo, work item and artifact folder sits
            // beneath this path.
            string orgFolder = Path.Combine(configHelper.Settings.OutputFolder, organisation.Name);
            if (!Directory.Exists(orgFolder)) Directory.CreateDirectory(orgFolder);
            // Settings are read once and passed down. The repo step reads Username and
            // AdminEmailAddress from them for git checkouts, and EnablePreviwFeatures gates the
            // wiki and pipeline steps below.
            var settings = await _settingsRepository.FindAsync();
            var username = settings.Username;
            var emailAddress = settings.AdminEmailAddress;
            // Declared with using var, so the provider is disposed only when BackupAsync returns.
            // That keeps it alive for the organisation-level feed step, which runs after the
            // project loop.
            using var devOpsProvider = _devOpsfactory.Build(organisation);
            // Per-project folders are created below "<org>\Projects". Organisation-level artifacts
            // go to "<org>\Artifacts" instead.
            var projectsFolder = Path.Combine(orgFolder, "Projects");
            if (!Directory.Exists(projectsFolder)) Directory.CreateDirectory(projectsFolder);
            IEnumerable<AvailableFeed>? remoteFeeds = null;
            // Feeds are fetched once per organisation and shared by every project and by the
            // organisation-level step. If the fetch fails, remoteFeeds stays null.
            if (devOpsProvider.EnableArtifacts && organisation.BackupArtifacts)
            {
                try
                {
                    remoteFeeds = await devOpsProvider.FetchAvailableFeedsAsync();
                }
                catch (Exception ex)
                {
                    // The failure is both logged and added to the result. The project loop still
                    // runs, and because remoteFeeds stays null, both feed steps are skipped.
                    await Logger.LogEventAsync(LogEntryType.Error, $"Unable to fetch artifact feeds - {organisation.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}");
                    result.AddError(ex.ToFullErrorString());
                }
            }

            // Projects are processed one after another. Any exception that escapes the inner step
            // handlers for a project is caught by the outer catch, and the loop moves on to the
            // next project.
            foreach (var project in projects)
            {
                try
                {
                    // Every selected project gets its own folder and backup record, even when
                    // nothing inside it is enabled.
                    var projectFolder = CombineWithinFolder(projectsFolder, project.Name);
                    if (!Directory.Exists(projectFolder)) Directory.CreateDirectory(projectFolder);
                    // The project record hangs off the overall backupId. The returned
                    // projectBackupId is passed to the repo and work item steps, and to the wiki
                    // and pipeline steps.
                    int projectBackupId = await _projectBackupManager.StartBackupAsync(project, backupId, projectFolder);

                    await Logger.LogEventAsync(LogEntryType.Information, $"Processing {organisation.Name} - Project {project.Name} - {DateTime.Now}");

                    // A step runs only when the provider reports the capability and the
                    // organisation has opted in. Both must be true.
                    if (devOpsProvider.EnableRepos && organisation.BackupRepos)
                    {
                        try
                        {
                            // BackupRepositoriesAsync handles failures per repo and per branch
                            // itself. An exception reaching this catch comes from listing remote
                            // repos or local repo records, or from starting a repo record. In that
                            // case the remaining repos of this project are skipped.
                            var repoResult = await BackupRepositoriesAsync(devOpsProvider, organisation, project, projectFolder, settings, projectBackupId);
                            if (!repoResult.Success)
                                result.AddErrors(repoResult.Errors);
                        }
                        catch (Exception ex)
                        {
                            string msg = $"Error processing repos for {organisation.Name} - Project {project.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                            await Logger.LogEventAsync(LogEntryType.Error, msg);
                            result.AddError(msg);
                        }
                    }

                    if (devOpsProvider.EnableBoards && organisation.BackupWorkItems)
                    {
                        try
                        {
                            // The helper catches its own exceptions and returns them as errors.
                            // This catch is a second line of defence that keeps one project's work
                            // items from aborting the loop.
                            var workItemResult = await BackupWorkItemsAsync(devOpsProvider, organisation, project, projectFolder, projectBackupId);
                            if (!workItemResult.Success)
                                result.AddErrors(workItemResult.Errors);
                        }
                        catch (Exception ex)
                        {
                            string msg = $"Error processing work items for {organisation.Name} - Project {project.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                            await Logger.LogEventAsync(LogEntryType.Error, msg);
                            result.AddError(msg);
                        }
                    }

                    // The feeds are null when artifacts are off or their fetch failed, which is
                    // already reported above.
                    if (remoteFeeds != null)
                    {
                        try
                        {
                            // Both ids are passed. The feed records themselves are started against
                            // backupId inside BackupNuGetFeedsAsync.
                            var artifactResult = await BackupProjectFeedsAsync(devOpsProvider, remoteFeeds, organisation, project, projectFolder, backupId, projectBackupId);
                            if (!artifactResult.Success)
                                result.AddErrors(artifactResult.Errors);
                        }
                        catch (Exception ex)
                        {
                            string msg = $"Error processing artifacts for {organisation.Name} - Project {project.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                            await Logger.LogEventAsync(LogEntryType.Error, msg);
                            result.AddError(msg);
                        }
                    }

                    #region Preview Features
                    // The wiki and pipeline steps are gated by this settings flag in addition to
                    // the provider capability and the organisation flag.
                    if (settings.EnablePreviwFeatures)
                    {
                        if (devOpsProvider.EnableWiki && organisation.BackupWikis)
                        {
                            try
                            {
                                // Follows the same pattern as the steps above: the sub-result's
                                // errors are merged, and an exception is logged and recorded.
                                var wikiResult = await BackupWikiAsync(devOpsProvider, organisation, project, projectFolder, settings, projectBackupId);
                                if (!wikiResult.Success)
                                    result.AddErrors(wikiResult.Errors);
                            }
                            catch (Exception ex)
                            {
                                string msg = $"Error processing artifacts for {organisation.Name} - Project {project.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                                await Logger.LogEventAsync(LogEntryType.Error, msg);
                                result.AddError(msg);
                            }
                        }

                        if (devOpsProvider.EnablePipeLines && organisation.BackupPipelines)
                        {
                            try
                            {
                                var pipelineResult = await BackupPipelinesAsync(devOpsProvider, organisation, project, projectFolder, settings, projectBackupId);
                                if (!pipelineResult.Success)
                                    result.AddErrors(pipelineResult.Errors);
                            }
                            catch (Exception ex)
                            {
                                string msg = $"Error processing artifacts for {organisation.Name} - Project {project.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                                await Logger.LogEventAsync(LogEntryType.Error, msg);
                                result.AddError(msg);
                            }
                        }
                    }
                    #endregion

                    // Project completion is attempted even when repos, work items or artifacts
                    // reported errors. Only an exception here marks the project as failed.
                    try
                    {
                        // Completion runs before the statistics update. If either call throws, the
                        // catch below marks the project as failed.
                        await _projectBackupManager.CompleteBackupAsync(projectBackupId);
                        await _projectBackupManager.UpdateStatisticsAsync(projectBackupId);
                    }
                    catch (Exception ex)
                    {
                        string msg = $"Failure updating the backup for {project.Name}. \n\n Error Details: {ex.ToFullErrorString()};";
                        // If FailBackupAsync itself throws, the outer catch for this project
                        // records the error instead.
                        await _projectBackupManager.FailBackupAsync(projectBackupId, BackupStatus.Failed, msg);
                        result.AddError(msg);
                    }
                }
                catch (Exception ex)
                {
                    // Reached for failures outside the step handlers. Examples are
                    // CombineWithinFolder rejecting a project name, folder creation failing, or
                    // StartBackupAsync failing; in the last case no project record exists for this
                    // project.
                    string msg = $"Error Processing {organisation.Name} - Project {project.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                    await Logger.LogEventAsync(LogEntryType.Error, msg);
                    result.AddError(msg);
                }
            }

            try
            {
                // A failure to update the overall statistics is logged but not added to the
                // returned errors.
                await _backupManager.UpdateStatisticsAsync(backupId);
            }
            catch (Exception ex)
            {
                await Logger.LogEventAsync(LogEntryType.Error, ex.ToFullErrorString());
            }


            // The work-item backup time is updated whenever the flag is on, regardless of
            // per-project failures or whether the provider has boards enabled.
            if (organisation.BackupWorkItems)
                await _organisationRepository.UpdateWorkItemBackupTimeAsync(organisation.Id);

            

            // The feeds are non-null only when both flags were true and the fetch above succeeded.
            if (remoteFeeds != null)
            {
                try
                {
                    // Runs after every project, using the same shared feed list.
                    // Organisation-scoped feeds land in "<org>\Artifacts".
                    var artifactResult = await BackupOrgFeedsAsync(devOpsProvider, remoteFeeds, organisation, orgFolder, backupId);
                    if (!artifactResult.Success)
                        result.AddErrors(artifactResult.Errors);
                }
                catch (Exception ex)
                {
                    await Logger.LogEventAsync(LogEntryType.Error, $"Error processing artifacts for {organisation.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}");
                    result.AddError(ex.ToFullErrorString());
                }
            }
            // The result is returned even when it holds errors. Failures are reported through the
            // result rather than thrown.
            return result;
        }

        #region Individual Element Processing

        /// <summary>
        /// Chooses which remote repos to process, then for each one starts a record, downloads
        /// every selected branch and tag, and completes the record. A branch failure is recorded
        /// against that branch only. A repo failure is recorded against that repo, and the loop
        /// continues with the next repo.
        /// </summary>
        private async Task<TaskResult> BackupRepositoriesAsync(IDevOpsProvider devOps, Organisation organisation, Project project, string projectFolder, Settings settings, int projectBackupId)
        {
            var result = new TaskResult();
            // The remote list is the source of truth. Local records are used only to filter it.
            var remoteRepos = await devOps.FindGitRepostitoriesAsync(project);
            List<Repository> procesableRepos;
            // When not backing up all repos, remote repos with no local record are still included.
            // Only repos stored locally with Exclude set are skipped.
            if (organisation.BackupAllRepos)
            {
                // With BackupAllRepos set, every remote repo is taken and local Exclude flags are
                // ignored.
                procesableRepos = remoteRepos.ToList();
            }
            else
            {
                procesableRepos = new List<Repository>();
                // Local records are looked up by the project's local Id and matched to remote
                // repos by RemoteId.
                var localRepos = await _repoRepository.FindReposAsync(project.Id);
                foreach (var repo in remoteRepos)
                {
                    // For example, with remote repos A, B and C and local records A (Exclude
                    // false) and B (Exclude true), the repos processed are A and C.
                    var localRepo = localRepos.FirstOrDefault(x => x.RemoteId.Equals(repo.RemoteId));
                    if (localRepo == null || localRepo.Exclude == false)
                    {
                        procesableRepos.Add(repo);
                    }
                }
            }

            // The "Repos" folder is not created on its own. Directory.CreateDirectory on each
            // repo's folder creates it as an intermediate directory.
            string repoLocation = Path.Combine(projectFolder, "Repos");
            await Logger.LogEventAsync(LogEntryType.Information, $"Found {procesableRepos.Count} repositories to backup in {project.Name} - {DateTime.Now}");
            string? dlLocation;
            foreach (var repo in procesableRepos)
            {
                // The record is started outside the try block so that its id is available to the
                // catch. If StartBackupAsync throws, the exception leaves this method and ends the
                // loop for the project.
                int repoBackupId = await _repositoryBackupManager.StartBackupAsync(repo, projectBackupId,organisation.StorageMode);
                try
                {
                    // A repo name that resolves outside the Repos folder throws here. That fails
                    // this repo's record, and the loop moves on to the next repo.
                    dlLocation = CombineWithinFolder(repoLocation, repo.Name);
                    if (!Directory.Exists(dlLocation)) Directory.CreateDirectory(dlLocation);
                    // A repo without a default branch name is treated as having no branches. It is
                    // recorded and completed without any download.
                    if (!string.IsNullOrWhiteSpace(repo.DefaultBranchName))
                    {
                        // The branch list must be a mutable list, because the mode handling below
                        // removes, inserts and appends items in place.
                        var remoteBranches = await devOps.FindGitBranchesAsync(repo);
                        await Logger.LogEventAsync(LogEntryType.Information, $"Found {remoteBranches.Count} branches to backup for {repo.Name} in {project.Name} -  {DateTime.Now}");
                        // Resolved for every repo, although it is used only in Git storage mode.
                        var gitProvider = ServiceHost.GetRequiredService<IGitDownloadProvider>();
                        // Any GitBranchMode value other than the two cases below leaves the full
                        // branch list as returned by the provider.
                        switch (organisation.GitBranchMode)
                        {
                            // Checkout_All_Branches keeps all branches but moves the default branch to the
                            // front so it is processed first.
                            case GitBranchMode.Checkout_All_Branches:
                                var defaultBranch = remoteBranches.FindDefaultBranch<Branch>(repo);
                                if (defaultBranch != null)
                                {
                                    // For example, [dev, main, feature] becomes [main, dev,
                                    // feature]. If no default branch is found, the original order
                                    // is kept.
                                    remoteBranches.Remove(defaultBranch);
                                    remoteBranches.Insert(0, defaultBranch);
                                }
                                break;
                            // Default_Branch_Only fails the whole repo, not just a branch, when the
                            // default branch cannot be found.
                            case GitBranchMode.Default_Branch_Only:
                                defaultBranch = remoteBranches.FindDefaultBranch<Branch>(repo);
                                if (defaultBranch == null)
                                    throw new Exception("Default branch was not found for repo " + repo.Name);
                                // The list is replaced by a one-item list, so the tags appended
                                // below follow that single branch.
                                remoteBranches = new List<Branch>() { defaultBranch };
                                break;
                        }

                        if (organisation.BackupRepoTags)
                        {
                            // Tags are fetched only when the organisation opts in. They share the
                            // branch records and the download path; in zip mode they are told
                            // apart by IsTag.
                            var remoteTags = await devOps.FindGitTagsAsync(repo);
                            // Tags are appended to the branch list and processed through the same
                            // per-branch loop. In Default_Branch_Only mode they are still added after the
                            // single default branch.
                            remoteBranches.AddRange(remoteTags);
                        }
                        foreach (var branch in remoteBranches)
                        {
                            // Each branch or tag gets its own record under the repo. Its id is
                            // what the catch below uses to mark that branch as failed.
                            int branchBackupId = await _branchBackupManager.StartBackupAsync(branch, repoBackupId);
                            try
                            {
                                if (organisation.StorageMode == StorageMode.Zip)
                                {
                                    // EnableZipModeTwo is passed as enableSnapshotMode. When it is
                                    // on, each run overwrites a fixed "<branch>.zip" instead of
                                    // adding a timestamped archive.
                                    await DownloadGitRepoAsZipAsync(devOps, repo, dlLocation, repoBackupId, branch, organisation.EnableZipModeTwo);
                                }
                                else if (organisation.StorageMode == StorageMode.Git)
                                {
                                    // Git mode hands the branch mode, the organisation PAT and the
                                    // settings identity to the git provider. With any other
                                    // StorageMode, neither download runs, but the branch is still
                                    // completed.
                                    await gitProvider.CheckoutGitRepoBranchesAsync(repo, branch, dlLocation, organisation.GitBranchMode, organisation.PAT, settings.Username, settings.AdminEmailAddress);
                                }
                                // The branch is completed only after its download returns without
                                // throwing. Statistics are refreshed after completion.
                                await _branchBackupManager.CompleteBackupAsync(branchBackupId);
                                await _branchBackupManager.UpdateStatisticsAsync(branchBackupId);
                            }
                            catch (Exception ex)
                            {
                                // The branch record is failed, then the error is logged and added
                                // to the result. The loop continues with the next branch of the
                                // same repo.
                                await _branchBackupManager.FailBackupAsync(branchBackupId, BackupStatus.Failed, ex.ToFullErrorString());
                                string msg = $"Error Processing {organisation.Name}, Project {project.Name}, Repo {repo.Name}, Branch {branch.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                                await Logger.LogEventAsync(LogEntryType.Error, msg);
                                result.AddError(msg);
                            }
                        }
                    }
                    else
                    {
                        // A note is attached to the repo record, and the record is then completed
                        // normally below rather than failed.
                        await _repositoryBackupManager.UpdateBackupAsync(repoBackupId, "No branches found");
                        await Logger.LogEventAsync(LogEntryType.Information, $" No branches found repositories in repo: {repo.Name} for project: {project.Name} in connection: {organisation.Name} - {DateTime.Now}");
                    }
                    // The repo is completed even when some of its branches failed. Those failures
                    // show up only in the branch records and the returned errors.
                    await _repositoryBackupManager.CompleteBackupAsync(repoBackupId);
                    await _repositoryBackupManager.UpdateStatisticsAsync(repoBackupId);
                }
                catch (Exception ex)
                {
                    // Reached for folder or path failures, branch listing failures, and a missing
                    // default branch in Default_Branch_Only mode.
                    await _repositoryBackupManager.FailBackupAsync(repoBackupId, BackupStatus.Failed, ex.ToFullErrorString());
                    string msg = $"Error Processing {organisation.Name}, Project {project.Name}, Repo {repo.Name} \n\n {ex.ToFullErrorString()}";
                    await Logger.LogEventAsync(LogEntryType.Error, msg);
                    result.AddError(msg);
                }
            }
            return result;
        }

        /// <summary>
        /// Streams one branch or tag as a zip archive from the provider into the repo folder. Tags
        /// go into a "tags" subfolder, and the file name depends on snapshot mode.
        /// </summary>
        public async Task DownloadGitRepoAsZipAsync(IDevOpsProvider devOps, IRepository repo, string outputLocation, int repoBackupId, IBranch branch, bool enableSnapshotMode = false, CancellationToken cancellationToken = default)
        {
            if (!Directory.Exists(outputLocation)) Directory.CreateDirectory(outputLocation);
            // Local time is read once, so the date and time parts of the file name come from the
            // same instant.
            var currentDateTime = DateTime.Now;
            string outputFilename;
            if (enableSnapshotMode)
            {
                // For example, branch "main" in snapshot mode always writes "main.zip".
                outputFilename = $"{branch.Name}.zip";
            }
            else
            {
                // Non-snapshot names carry a timestamp on the 24-hour clock, so each run keeps a
                // new archive. Snapshot mode reuses "<branch>.zip" and overwrites it.
                outputFilename = $"{branch.Name}_{currentDateTime:yyMMdd}_{currentDateTime:HHmmss}.zip";
            }           
            // Non-snapshot names put the yyMMdd date before the HHmmss time, separated by
            // underscores, after the branch name.
            var outputPathLocation = outputLocation;
            // Tags go into a "tags" subfolder so a tag and a branch with the same name do not
            // collide.
            if (branch.IsTag)
            {
                outputPathLocation = Path.Combine(outputLocation, "tags");
                if (!Directory.Exists(outputPathLocation)) Directory.CreateDirectory(outputPathLocation);
            }

            // A branch or tag name that resolves outside the output folder throws
            // InvalidOperationException. The caller catches it per branch and fails that branch's
            // record.
            var outPutPath = CombineWithinFolder(outputPathLocation, outputFilename);
            // A name such as "feature/login" puts the zip in a subfolder.
            Directory.CreateDirectory(Path.GetDirectoryName(outPutPath)!);
            // Removing an existing archive first is what lets snapshot mode replace the previous
            // file, and lets a re-run in the same second overwrite.
            if (File.Exists(outPutPath)) File.Delete(outPutPath);
            Stream downloadStream;
            if (branch.IsTag)
            {
                // Tags and branches use different provider calls. Both receive the target path and
                // return a stream for this method to copy.
                downloadStream = await devOps.DownloadGitRepoTagZipFile(repo, branch.Name, outPutPath, cancellationToken);
            }
            else
            {
                downloadStream = await devOps.DownloadGitRepoZipFile(repo, branch.Name, outPutPath, cancellationToken);
            }
            // FileMode.Create truncates any file the provider call may already have written at
            // this path before copying the stream in.
            using var fs = new FileStream(outPutPath, FileMode.Create);
            // The download stream is disposed right after the copy. The file stream, declared with
            // using var, is closed when the method returns.
            using (downloadStream)
                await downloadStream.CopyToAsync(fs);
        }

        /// <summary>
        /// Backs up organisation-scoped NuGet feeds. It either keeps the locally selected feeds
        /// that still exist remotely or takes every remote feed with no ProjectId, then hands them
        /// to BackupNuGetFeedsAsync.
        /// </summary>
        private async Task<TaskResult> BackupOrgFeedsAsync(IDevOpsProvider devOps, IEnumerable<AvailableFeed> remoteFeeds, Organisation organisation, string orgFolder, int backupId)
        {
            var result = new TaskResult();

            try
            {
                // With no remote feeds, an empty result is returned before any log entry or folder
                // is created.
                if (!remoteFeeds.Any()) return result;
                await Logger.LogEventAsync(LogEntryType.Information, $"Backing up artifacts for {organisation.Name} - {DateTime.Now}");
                var nugetFeeds = new List<ArtifactFeed>();
                if (!organisation.BackupAllArtifacts)
                {
                    // Local feed records for the organisation. These are the feeds a user selected
                    // when BackupAllArtifacts is off.
                    var feeds = await _feedRepository.FindFeedsAsync(organisation.Id);
                    foreach (var feed in feeds)
                    {
                        // Organisation-level feeds are those whose remote entry has no ProjectId.
                        // A locally stored feed is backed up only if it still exists remotely at
                        // organisation scope.
                        if (remoteFeeds.FirstOrDefault(x => x.RemoteID.Equals(feed.RemoteID) && string.IsNullOrEmpty(x.ProjectId)) != null)
                        {
                            // The local ArtifactFeed record is what gets backed up, not the
                            // matching remote entry.
                            nugetFeeds.Add(feed);
                        }
                    }
                }
                else
                {
                    // With BackupAllArtifacts set, every remote feed without a ProjectId is
                    // converted to an ArtifactFeed for this organisation.
                    nugetFeeds = remoteFeeds.Where(x => string.IsNullOrEmpty(x.ProjectId)).ToNuGetFeeds(organisation);
                }

                // Nothing to back up means no Artifacts folder is created and no feed records are
                // started.
                if (!nugetFeeds.Any()) return result;

                string artifactLocation = Path.Combine(orgFolder, "Artifacts");
                if (!Directory.Exists(artifactLocation)) Directory.CreateDirectory(artifactLocation);
                // Feed records hang off the overall backupId. Errors from individual feeds or
                // versions are merged into this result.
                var backupResult = await BackupNuGetFeedsAsync(devOps, nugetFeeds, artifactLocation, backupId);
                if (!backupResult.Success)
                    result.AddErrors(backupResult.Errors);
            }
            catch (Exception ex)
            {
                string msg = $"Error occurred whilst backing up artifacts for {organisation.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                await Logger.LogEventAsync(LogEntryType.Error, msg);
                result.AddError(msg);
            }
            return result;
        }


        /// <summary>
        /// Backs up the NuGet feeds scoped to one project, using the same selection rules as the
        /// organisation step but keyed by project.RemoteId. Output goes to
        /// "&lt;project&gt;\Artifacts".
        /// </summary>
        private async Task<TaskResult> BackupProjectFeedsAsync(IDevOpsProvider devOps, IEnumerable<AvailableFeed> remoteFeeds, Organisation organisation, Project project, string projectFolder,int backupId, int projectBackupId)
        {
            var result = new TaskResult();

            try
            {
                if (!remoteFeeds.Any()) return result;
                await Logger.LogEventAsync(LogEntryType.Information, $"Backing up artifacts for project: {project.Name} - {DateTime.Now}");
                var nugetFeeds = new List<ArtifactFeed>();
                if (!organisation.BackupAllArtifacts)
                {
                    // The repository query is scoped by organisation id and by the project's
                    // RemoteId as a string.
                    var feeds = await _feedRepository.FindFeedsAsync(organisation.Id, project.RemoteId.ToString());
                    // No locally selected feeds for this project means an empty result, before any
                    // folder is created.
                    if (!feeds.Any()) return result;
                    foreach (var feed in feeds)
                    {
                        // Here there is no ProjectId check. The project filter relies on the
                        // repository query being scoped by project.RemoteId.
                        if (remoteFeeds.FirstOrDefault(x => x.RemoteID.Equals(feed.RemoteID)) != null)
                        {
                            // As in the organisation step, the local record is added only when a
                            // remote feed with the same RemoteID still exists.
                            nugetFeeds.Add(feed);
                        }
                    }
                }
                else
                {
                    // The match ignores case, so a ProjectId that differs from
                    // project.RemoteId.ToString() only in letter case still selects the feed.
                    // Entries with an empty ProjectId are organisation feeds and are excluded.
                    nugetFeeds = remoteFeeds.Where(x => !string.IsNullOrEmpty(x.ProjectId) && x.ProjectId.Equals(project.RemoteId.ToString(), StringComparison.OrdinalIgnoreCase)).ToNuGetFeeds(organisation);                    
                }

                if (!nugetFeeds.Any()) return result;

                // Each project has its own Artifacts folder, so two projects with a feed of the
                // same name do not share output.
                string artifactLocation = Path.Combine(projectFolder, "Artifacts");
                if (!Directory.Exists(artifactLocation)) Directory.CreateDirectory(artifactLocation);
                // Feed records are started against the overall backupId, as in the organisation
                // step.
                var backupResult = await BackupNuGetFeedsAsync(devOps, nugetFeeds, artifactLocation, backupId);
                if (!backupResult.Success)
                    result.AddErrors(backupResult.Errors);
            }
            catch (Exception ex)
            {
                string msg = $"Error occurred whilst backing up artifacts for project: {project.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                await Logger.LogEventAsync(LogEntryType.Error, msg);
                result.AddError(msg);
            }
            return result;
        }

        /// <summary>
        /// Processes feeds one after another. For each feed it starts a record, asks the provider
        /// for the feed's packages and base URL, and keeps only NuGet packages. It then downloads
        /// each package's versions in parallel into a folder named after the feed.
        /// </summary>
        private async Task<TaskResult> BackupNuGetFeedsAsync(IDevOpsProvider devOps, IEnumerable<ArtifactFeed> feeds, string destinationFolder, int backupId)
        {
            var result = new TaskResult();
            try
            {
                if (!feeds.Any()) return result;
                foreach (var feed in feeds)
                {
                    // If starting the record throws, the outer catch ends processing of the
                    // remaining feeds.
                    int feedBackupId = await _feedBackupManager.StartBackupAsync(feed, backupId);
                    try
                    {
                        // The tuple's Item1 is the package list, and Item2 is the base URL used to
                        // build each download URL below.
                        var feedResult = await devOps.FindFeedArtifactsAsync(feed);
                        // Packages of other protocol types are ignored. A feed with no NuGet
                        // packages is still completed without creating a folder.
                        var packages = feedResult.Item1.Where(x => x.ProtocolType.Equals("nuget", StringComparison.OrdinalIgnoreCase));
                        if (packages.Any())
                        {
                            await Logger.LogEventAsync(LogEntryType.Information, $"Found {packages.Count()} package(s) for feed: {feed.Name} - {DateTime.Now}");
                            // A feed name that resolves outside the destination folder throws.
                            // That fails only this feed's record.
                            var outputFolder = CombineWithinFolder(destinationFolder, feed.Name);
                            if (!Directory.Exists(outputFolder)) Directory.CreateDirectory(outputFolder);
                            foreach (var package in packages)
                            {
                                // Logged per package before any download, so the count includes
                                // versions that are already on disk and will be skipped.
                                await Logger.LogEventAsync(LogEntryType.Information, $"Found {package.Versions.Count} version(s) for package: {package.Name} - {DateTime.Now}");
                                try
                                {
                                    // A plain SynchronizationContext is installed so that
                                    // TaskScheduler.FromCurrentSynchronizationContext below has a
                                    // context to bind to. That call throws when the current
                                    // context is null.
                                    SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                                    var errors = new ConcurrentBag<string>();

                                    // Package versions download at most 20 at a time. Failures are
                                    // collected in a ConcurrentBag because the lambdas may run
                                    // concurrently, and each version records its own failure
                                    // without stopping the others.
                                    await package.Versions.AsyncParallelForEach(async (packageVersion) =>
                                    {
                                        // The file name uses the cleaned version, but the download
                                        // URL below uses the raw version string. The two can
                                        // differ.
                                        string cleanVersion = NugetVersionHelper.CleanVersionNumber(packageVersion.Version);
                                        // For example, package "Lib" with a cleaned version of
                                        // "1.2.0" is written as "Lib.1.2.0.nupkg".
                                        var outputFilename = $"{package.Name}.{cleanVersion}.nupkg";
                                        // A package name that escapes the feed folder throws
                                        // inside the lambda, outside its inner try.
                                        var packageLocation = CombineWithinFolder(outputFolder, outputFilename);
                                        // Existing .nupkg files are skipped and get no artifact
                                        // backup record. Re-running a backup into the same folder
                                        // therefore downloads only versions not already on disk.
                                        if (!File.Exists(packageLocation))
                                        {
                                            // Resolved per version inside the parallel lambda
                                            // rather than once per feed.
                                            var feedArtifactBackupManager = ServiceHost.GetRequiredService<IFeedArtifactBackupManager>();
                                            // The artifact record is tied to the feed's record and
                                            // stores the target file name.
                                            int artifactBackupId = await feedArtifactBackupManager.StartBackupAsync(packageVersion, package, outputFilename, feedBackupId);
                                            var feedUrl = $"{feedResult.Item2}/{package.Name}/{packageVersion.Version}/{outputFilename}";
                                            try
                                            {
                                                await devOps.DownloadPackageAsync(feedUrl, packageLocation);
                                                await feedArtifactBackupManager.CompleteBackupAsync(artifactBackupId);
                                            }
                                            catch (Exception ex)
                                            {
                                                // This overload takes the exception itself rather
                                                // than a status and message.
                                                await feedArtifactBackupManager.FailBackupAsync(artifactBackupId, ex);
                                                var msg = $"Error downloading package {package.Name} version {packageVersion.Version} for feed - {feed.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                                                await Logger.LogEventAsync(LogEntryType.Error, msg);
                                                errors.Add(msg);
                                            }
                                        }
                                    },20, TaskScheduler.FromCurrentSynchronizationContext());

                                    // Errors are merged only after every version of the package
                                    // has finished. Version failures do not fail the feed record.
                                    if (errors.Any())
                                    {
                                        result.AddErrors(errors);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Failures outside the per-version handling are logged and
                                    // recorded, and the loop continues with the next package.
                                    await Logger.LogErrorAsync(ex);
                                    result.AddError(ex.ToFullErrorString());
                                }
                            }
                        }
                        // The feed is completed even when some package versions failed to
                        // download.
                        await _feedBackupManager.CompleteBackupAsync(feedBackupId);
                        await _feedBackupManager.UpdateStatisticsAsync(feedBackupId);
                    }
                    catch (Exception ex)
                    {
                        // Reached when fetching the feed's artifacts or creating its folder fails.
                        // The feed record is failed, and the loop continues with the next feed.
                        await _feedBackupManager.FailBackupAsync(feedBackupId, BackupStatus.Failed, ex.ToFullErrorString());
                        string msg = $"Error obtaining package information for artifact: {feed.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                        await Logger.LogEventAsync(LogEntryType.Error, msg);
                        result.AddError(msg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-feed handling, including a failure to start a
                // feed record, which stops the remaining feeds.
                await Logger.LogErrorAsync(ex);
                result.AddError(ex.ToFullErrorString());
            }

            return result;
        }

        /// <summary>
        /// Chooses the work item types, asks the provider for the items of those types, and passes
        /// them to the public overload that writes them out. Exceptions are turned into errors in
        /// the returned result.
        /// </summary>
        private async Task<TaskResult> BackupWorkItemsAsync(IDevOpsProvider devOps, Organisation organisation, Project project, string projectFolder, int projectBackupId)
        {
            var result = new TaskResult();
            try
            {
                IEnumerable<WorkItemType> workItemTypes;
                if (organisation.BackupAllWorkItems)
                {
                    // With BackupAllWorkItems set, every type the remote project defines is used.
                    workItemTypes = await devOps.FindWorkItemTypesAsync(project);
                }
                else
                {
                    // Otherwise only the types stored locally for the project's Id are used.
                    workItemTypes = await _workItemRespository.FindWorkItemTypesAsync(project.Id);
                }

                // With no types, no WorkItems folder is created and the provider is not queried
                // for items.
                if (workItemTypes.Any())
                {
                    var workItemsLocation = Path.Combine(projectFolder, "WorkItems");
                    if (!Directory.Exists(workItemsLocation)) Directory.CreateDirectory(workItemsLocation);
                    await Logger.LogEventAsync(LogEntryType.Information, $"Found {workItemTypes.Count()} work item types to backup in {project.Name} - {DateTime.Now}");
                    // The provider receives the selected types along with the project and
                    // organisation, and returns the items to save.
                    var agileItems = await devOps.FindWorkItemsAsync(workItemTypes, project, organisation);
                    if (agileItems.Any())
                    {
                        // Calls the public overload. Its per-item errors are merged into this
                        // result.
                        var workItemResult = await BackupWorkItemsAsync(devOps, project, organisation, agileItems, workItemsLocation, projectBackupId);
                        if (!workItemResult.Success)
                            result.AddErrors(workItemResult.Errors);
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = $"Error processing work items for {organisation.Name} - Project {project.Name} - {DateTime.Now} \n\n {ex.ToFullErrorString()}";
                await Logger.LogEventAsync(LogEntryType.Error, msg);
                result.AddError(msg);
            }
            return result;
        }

        /// <summary>
        /// Writes each work item as indented JSON into its own folder and downloads its attachments
        /// beside it, with a record per item and per attachment. A failure in one item is recorded
        /// without stopping the others.
        /// </summary>
        public async Task<TaskResult> BackupWorkItemsAsync(IDevOpsProvider devOps, Project project, Organisation organisation, IEnumerable<IAgileWorkItem> items, string workItemsLocation, int projectBackupId)
        {
            var result = new TaskResult();
            try
            {
                // Installed for the same reason as in the feed download: the scheduler passed to
                // the parallel loop is built from the current synchronisation context.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                // Lambdas may add to this bag concurrently. Its contents are merged into the
                // result only after every item has finished.
                var errors = new ConcurrentBag<string>();
                // Work items are processed up to 10 at a time. Each item gets its own folder named
                // by Id, so concurrent items never share a JSON file.
                await items.AsyncParallelForEach(async (agileItem) =>
                {                   
                    var createdDate = agileItem.CreatedDate;
                    // The file name comes from the item's creation date, not the current time, so
                    // a re-run produces the same name. The existing JSON is deleted and replaced.
                    // "hh" is the 12-hour clock, so 01:00 and 13:00 both give "01".
                    string outputFilename = @$"{agileItem.Id}_{createdDate:ddMMyy}_{createdDate:hhmmss}";
                 
                    // For example, item 42 is written under "WorkItems\42", alongside its
                    // attachments.
                    string outputFolder = Path.Combine(workItemsLocation, agileItem.Id.ToString());
                    
                    if (!Directory.Exists(outputFolder)) Directory.CreateDirectory(outputFolder);
                    string jsonFileName;
                    string output;
                    try
                    {
                        // The local path is set before serialising so the written JSON carries it.
                        agileItem.UpdateLocalPath(outputFilename);

                        // Serialised with Newtonsoft.Json, indented, after the local path has been
                        // set on the item.
                        output = JsonConvert.SerializeObject(agileItem, Formatting.Indented);
                        jsonFileName = outputFilename + ".json";
                       
                    }
                    catch (Exception ex)
                    {
                        string msg = $"Unable to serialize work item: {agileItem.Id} in project: {project.Name} for connection: {organisation.Name} " +
                            $"{Environment.NewLine}{Environment.NewLine}{ex.ToFullErrorString()}";
                        // The error is added to the shared bag. The return leaves only this item's
                        // lambda, not the whole loop.
                        errors.Add(msg);
                        // A serialisation failure skips the item before any backup record is
                        // started, so it appears only in the returned errors.
                        return;
                    }
                    var workItemsBackupManager = ServiceHost.GetRequiredService<IProjectWorkItemsBackupManager>();
                    // The record receives the file name and the serialised JSON, and its id
                    // becomes the parent of the attachment records.
                    int workItemBackupId = await workItemsBackupManager.StartBackupAsync(agileItem, projectBackupId, outputFilename, output);
                    try
                    {
                        jsonFileName = Path.Combine(outputFolder, jsonFileName);
                        if (File.Exists(jsonFileName)) File.Delete(jsonFileName);
                        // The JSON file is written synchronously inside the async lambda.
                        File.WriteAllText(jsonFileName, output);
                        if (agileItem.Attachments.Any())
                        {
                            foreach (var attachment in agileItem.Attachments)
                            {
                                var itemAttachmentsBackupManager = ServiceHost.GetRequiredService<IProjectWorkItemAttachmentsBackupManager>();
                                // Each attachment gets its own record under the work item record.
                                int attachmentBackupId = await itemAttachmentsBackupManager.StartBackupAsync(attachment, workItemBackupId);
                                try
                                {
                                    // Guid.Parse throws FormatException when RemoteId is not a
                                    // GUID. That failure is recorded on the attachment and then
                                    // fails the work item. LocalisedPath is the file's path
                                    // relative to the item folder.
                                    await BackupWorkItemAttachmentsAsync(devOps, Guid.Parse(attachment.RemoteId), outputFolder, attachment.LocalisedPath, attachment.FileName);
                                    await itemAttachmentsBackupManager.CompleteBackupAsync(attachmentBackupId);
                                    await itemAttachmentsBackupManager.UpdateStatisticsAsync(attachmentBackupId);
                                }
                                catch (Exception ex)
                                {
                                    string msg = $"Error downloading attachment {attachment.RemoteId} for work item {agileItem.Id} \n\n";
                                    msg += "Error Details:\n";
                                    msg += ex.ToFullErrorString();
                                    await itemAttachmentsBackupManager.FailBackupAsync(attachmentBackupId, BackupStatus.Failed, msg);
                                    // Rethrowing makes one failed attachment fail the whole work
                                    // item. The remaining attachments of that item are not
                                    // attempted.
                                    throw;
                                }
                            }
                        }                        
                        // Reached only when the JSON was written and every attachment succeeded.
                        await workItemsBackupManager.CompleteBackupAsync(workItemBackupId);
                        await workItemsBackupManager.UpdateStatisticsAsync(workItemBackupId);
                    }
                    catch (Exception ex)
                    {
                        string msg = $"Error backing up work item id: {agileItem.Id} for project: " +
                            $"\n\n Error Details: \n {ex.ToFullErrorString()}";
                        // The failure reason includes the attachment error when one was rethrown
                        // from the loop above.
                        await workItemsBackupManager.FailBackupAsync(workItemBackupId, BackupStatus.Failed, msg);
                        errors.Add(msg);
                    }
                }, maxDegreeOfParallelism: 10, scheduler: TaskScheduler.FromCurrentSynchronizationContext());
                // The bag is read here, after the parallel loop has awaited every item.
                if (errors.Any())
                {
                    result.AddErrors(errors);
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-item handling, such as an exception from the
                // parallel loop itself.
                await Logger.LogErrorAsync(ex);
                result.AddError(ex.ToFullErrorString());
            }
            return result;
        }

        /// <summary>
        /// Downloads the specifed work item attachment, overwriting any existing file.
        /// </summary>
        /// <param name="devOps">The DevOps provider instance to use when gettting this data</param>
        /// <param name="fileId">The remote fileId of the attachment</param>
        /// <param name="workItemsLocation">The base location to use for work item data</param>
        /// <param name="fileNamePath">The relative filename for the attachmnet</param>
        /// <param name="fileName">The name of the file</param>
        public async Task BackupWorkItemAttachmentsAsync(IDevOpsProvider devOps, Guid fileId, string workItemsLocation, string fileNamePath, string fileName)
        {
            // The attachment's relative path is confined to the work item folder. Any existing
            // file at that path is overwritten.
            string? outputFilename = CombineWithinFolder(workItemsLocation, fileNamePath);
            // The target file is opened before the download is requested. Its path comes from
            // CombineWithinFolder, which throws for a path outside the work item folder.
            using (FileStream fs = new FileStream(outputFilename, FileMode.Create))
            { 
                // The attachment is fetched by its remote id and file name. The returned stream is
                // disposed before the file stream.
                using (var downloadStream = await devOps.GetAttachmentContentAsync(fileId, fileName, true))
                {
                    // The copy is synchronous. Both streams are closed by their using blocks when
                    // it finishes.
                    downloadStream.CopyTo(fs);
                }
            }

        }

        /// <summary>
        /// Joins a relative name onto a base folder and throws if the resolved path lands outside
        /// that folder. Item names from the remote service, such as project, repo, feed or package
        /// names, go through this, so a name like "..\x" cannot write above the backup tree. The
        /// returned value is the combined path, not the normalised full path.
        /// </summary>
        private static string CombineWithinFolder(string baseFolder, string relativePath)
        {
            // If relativePath is rooted, for example "D:\x", Path.Combine returns it unchanged,
            // and the check below rejects it.
            var combined = Path.Combine(baseFolder, relativePath);
            // When baseFolder is relative, GetFullPath resolves it against the current directory,
            // and the combined path is resolved the same way, so the prefix test still compares
            // like with like.
            var basePath = Path.GetFullPath(baseFolder);
            // The separator is appended before the prefix test. Without it, base "C:\out\Proj"
            // would accept "C:\out\ProjX\file" because it starts with the same characters.
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar) ? basePath : basePath + Path.DirectorySeparatorChar;
            // ".." segments are resolved here. For example, base "C:\out\Proj" with "..\Other"
            // gives "C:\out\Other", which fails the prefix "C:\out\Proj\".
            var fullPath = Path.GetFullPath(combined);
            // The comparison is ordinal and case-sensitive. A path that differs from the base only
            // by letter case is therefore rejected rather than accepted.
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
                throw new InvalidOperationException($"The path '{relativePath}' resolves outside of '{baseFolder}'.");
            // For example, base "C:\out\Proj" with "repo\x" passes the check and returns
            // "C:\out\Proj\repo\x".
            return combined;
        }

        #endregion

        #region Not Implemented

        public async Task<TaskResult> BackupWikiAsync(IDevOpsProvider devOps, Organisation organisation, Project project, string projectFolder, Settings settings, int projectBackupId)
        {
            return await Task.FromResult(new TaskResult());
        }

        public async Task<TaskResult> BackupPipelinesAsync(IDevOpsProvider devOps, Organisation organisation, Project project, string projectFolder, Settings settings, int projectBackupId)
        {
            return await Task.FromResult(new TaskResult());
        }
        #endregion
    }
}
