/*
 * Refreshes the locally stored structure of a DevOps organisation from its remote provider:
 * projects, repositories and their branches, work item types, pipelines, wikis and artifact feeds.
 * Each part runs in its own try block, and failures become text entries in the returned list
 * instead of stopping the sync. After adding or updating what was found, each part passes the live
 * remote ids or names to its repository's clean-up call. Pipelines and wikis run only with preview
 * features on, and the sync timestamp is updated at the end even when errors were collected.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Exceptions;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Logic.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velribex.DevOps.Logic.Tasks
{
    internal class SyncOrganisationTask : IDisposable, ISyncOrganisationTask
    {
        private readonly IProjectsRepository _projectsRepository;
        private readonly IOrganisationRepository _organisationRepository;
        private readonly IRepoRepository _repoRepository;
        private readonly IBranchRepository _branchRepository;
        private readonly IWorkItemRespository _workItemRespository;
        private readonly IDevOpsProviderFactory _devOpsFactory;
        private readonly IFeedRepository _feedRepository;
        private readonly IWikiRepository _wikiRepository;
        private readonly IPipelineRepository _pipelineRepository;
        private readonly ISettingsRepository _settingsRepository;

        public SyncOrganisationTask(
            IProjectsRepository projectsRepository,
            IOrganisationRepository organisationRepository,
            IRepoRepository repoRepository,
            IBranchRepository branchRepository,
            IWorkItemRespository workItemRespository,
            IDevOpsProviderFactory devOpsFactory,
            IFeedRepository feedRepository,
            IWikiRepository wikiRepository,
            IPipelineRepository pipelineRepository,
             ISettingsRepository settingsRepository
            )
        {
            _projectsRepository = projectsRepository;
            _organisationRepository = organisationRepository;
            _repoRepository = repoRepository;
            _branchRepository = branchRepository;
            _workItemRespository = workItemRespository;
            _devOpsFactory = devOpsFactory;
            _feedRepository = feedRepository;
            _wikiRepository = wikiRepository;
            _pipelineRepository = pipelineRepository;
            _settingsRepository = settingsRepository;
        }

        public async Task<List<string>> UpdateStructureAsync(int orgId, Action<string> statusUpdateHandler = null)
        {
            // Loads the organisation by id and delegates to the overload that takes the entity.
            var organisation = await _organisationRepository.FindAsync(orgId);
            return await UpdateStructureAsync(organisation, statusUpdateHandler);
        }

        public async Task<bool> HasPendingSync(ProductEdition edition)
        {
            // True when at least one organisation of the edition is pending sync.
            return await _organisationRepository.CountPendingSyncAsync(edition) > 0;
        }

        public async Task<Dictionary<int, List<string>>> UpdateAllAsync(ProductEdition edition)
        {
            var errorDict = new Dictionary<int, List<string>>();
            // Organisations are synced one after another; only those with errors get an entry,
            // keyed by organisation Id, so an empty dictionary means every sync finished without
            // errors.
            var orgs = await _organisationRepository.FindPendingSyncAsync(edition);
            if (orgs.Any())
            {
                foreach (var org in orgs)
                {
                    var errors = await UpdateStructureAsync(org);
                    if (errors.Any())
                    {
                        errorDict.Add(org.Id, errors);
                    }
                }
            }

            return errorDict;
        }

        public async Task<List<string>> UpdateStructureAsync(Organisation organisation, Action<string> statusUpdateHandler = null)
        {
            var errors = new List<string>();
            // Settings are read once up front to decide whether pipelines and wikis are synced.
            var settings = await _settingsRepository.FindAsync();
            // The provider is built for this organisation and disposed when the sync ends, after
            // the timestamp update.
            using (IDevOpsProvider devOpsProvider = _devOpsFactory.Build(organisation))
            {
                // Stays null when the fetch throws, so a failed fetch records both its exception
                // and "No projects were found"; if only the save throws, projects is already set
                // and the sync goes on.
                IEnumerable<Project> projects = null;
                statusUpdateHandler?.Invoke("Updating Projects..");
                try
                {
                    projects = await devOpsProvider.FindProjectsAsync();
                    await _projectsRepository.AddUpdateProjectAsync(projects);
                }
                catch (Exception ex)
                {
                    errors.Add(ex.Message);
                }

                // With no projects, no child items are synced and project clean-up is not called,
                // so an empty result never reaches CleanupProjectsAsync.
                if (projects == null || !projects.Any())
                {
                    errors.Add("No projects were found");
                }
                else
                {
                    var projectCount = projects.Count();
                    var pos = 1;

                    statusUpdateHandler?.Invoke("Updating project repositories...");
                    // Starting empty means the branch loop does nothing when the repository fetch
                    // throws; if only saving or clean-up throws, the fetched list is kept and
                    // branches are still synced.
                    IEnumerable<Repository> localRepos = new List<Repository>();
                    try
                    {
                        localRepos = await devOpsProvider.FindGitRepostitoriesAsync(projects);

                        // Add or update happens before clean-up is given the remote ids of the
                        // repositories just fetched.
                        var liveIds = localRepos.Select(x => x.RemoteId);
                        await _repoRepository.AddUpdateReposAsync(localRepos);
                        await _repoRepository.CleanUpAsync(organisation, liveIds);
                    }
                    catch (Exception ex)
                    {
                        errors.Add($"Repositories: {ex.Message}");
                    }

                    statusUpdateHandler?.Invoke("Updating repository branches...");
                    // Checked inside the loop, so a permission denial on one repository sets it
                    // and skips every later repository, giving one error instead of one per
                    // repository; BackupRepos set to false skips them all.
                    var skipRepos = !devOpsProvider.EnableRepos;
                    foreach (var repo in localRepos)
                    {
                        if (skipRepos || !organisation.BackupRepos)
                        {
                            continue;
                        }

                        try
                        {
                            // A repository with no default branch name gets no branch lookup.
                            if (string.IsNullOrWhiteSpace(repo.DefaultBranchName))
                            {
                                continue;
                            }

                            var localBranches = await devOpsProvider.FindGitBranchesAsync(repo);
                            await _branchRepository.AddUpdateAsync(localBranches);
                            var liveNames = localBranches.Select(x => x.Name);
                            // Clean-up is keyed by the local repository Id with the branch names
                            // just fetched.
                            await _branchRepository.CleanUpAsync(repo.Id, liveNames);
                        }
                        catch (PATPermissionDeniedException pex)
                        {
                            errors.Add($"Repo: {repo.Name} -{pex.Message}");
                            skipRepos = true;
                        }
                        catch (Exception ex)
                        {
                            errors.Add($"Repo: {repo.Name} - {ex.Message}");
                        }
                    }

                    // Same pattern as skipRepos: a provider that disables the feature, or a
                    // permission denial on one project, stops that feature for all later projects.
                    var skipWorkItems = !devOpsProvider.EnableBoards;
                    var skipPipelines = !devOpsProvider.EnablePipeLines;
                    foreach (var localProject in projects)
                    {
                        // pos starts at 1 and rises once per project whatever was skipped, so
                        // three projects report 1 of 3, 2 of 3, then 3 of 3.
                        statusUpdateHandler?.Invoke($"Processing project {pos} of {projectCount}");
                        if (!skipWorkItems && organisation.BackupWorkItems)
                        {
                            try
                            {
                                statusUpdateHandler?.Invoke("Updating available work item types...");
                                var localWorkItems = await devOpsProvider.FindWorkItemTypesAsync(localProject);
                                await _workItemRespository.AddUpdateAsync(localWorkItems);
                                var liveWorkItems = localWorkItems.Select(x => x.Name);
                                await _workItemRespository.CleanUpAsync(localProject.Id, liveWorkItems);
                            }
                            catch (PATPermissionDeniedException pex)
                            {
                                errors.Add($"Work Items for project: {localProject.Name} - {pex.Message}");
                                skipWorkItems = true;
                            }
                            catch (Exception ex)
                            {
                                errors.Add($"Work Items for project:{localProject.Name} - {ex.Message}");
                            }
                        }

                        // Pipelines are synced only while preview features are enabled in
                        // settings.
                        if (settings.EnablePreviwFeatures)
                        {
                            if (!skipPipelines && organisation.BackupPipelines)
                            {
                                try
                                {
                                    statusUpdateHandler?.Invoke("Updating available Pipelines...");
                                    var pipelines = await devOpsProvider.FindPipelinesAsync(localProject);
                                    await _pipelineRepository.AddAsync(pipelines);
                                    // Clean-up is given the project and the pipelines just found
                                    // for it.
                                    await _pipelineRepository.CleanAsync(localProject, pipelines);
                                }
                                catch (PATPermissionDeniedException pex)
                                {
                                    errors.Add($"Pipelines for project:{localProject.Name} - {pex.Message}");
                                    skipPipelines = true;
                                }
                                catch (Exception ex)
                                {
                                    errors.Add($"Pipelines for project:{localProject.Name} - {ex.Message}");
                                }
                            }
                        }

                        pos++;
                    }

                    // Wikis are fetched once for all projects rather than per project.
                    if (settings.EnablePreviwFeatures)
                    {
                        if (devOpsProvider.EnableWiki && organisation.BackupWikis)
                        {
                            try
                            {
                                statusUpdateHandler?.Invoke("Updating available Wikis...");
                                var wikis = await devOpsProvider.FindWikisAsync(projects, true);

                                // When no wikis are returned, neither add nor clean-up runs, so
                                // stored wikis stay as they were.
                                if (wikis.Any())
                                {
                                    // Resolves an IWikiRepository through ServiceHost in a fresh
                                    // scope and disposes it at the end of the using block.
                                    using (var wikiRepo = ServiceHost.GetRequiredService<IWikiRepository>())
                                    {
                                        await wikiRepo.AddAsync(wikis);
                                        var wikiLiveIds = wikis.Select(x => x.RemoteId);
                                        await wikiRepo.CleanAsync(organisation, wikiLiveIds);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                errors.Add($"Wikis: {ex.Message}");
                            }
                        }
                    }

                    // Feeds are not gated by preview features; they depend only on the provider
                    // flag and the organisation's BackupArtifacts setting.
                    if (devOpsProvider.EnableArtifacts && organisation.BackupArtifacts)
                    {
                        try
                        {
                            statusUpdateHandler?.Invoke("Updating available artifact feeds..");
                            var availableFeeds = await devOpsProvider.FetchAvailableFeedsAsync();
                            // Ids are taken from the feeds just fetched, before they are saved,
                            // and passed with the organisation Id to clean-up.
                            var feedLiveIds = availableFeeds.Select(x => x.RemoteID);
                            await _feedRepository.UpdateAvailableFeedAsync(availableFeeds);
                            await _feedRepository.CleanUpAvailableFeedsAsync(organisation.Id, feedLiveIds);
                        }
                        catch (Exception ex)
                        {
                            errors.Add($"Updating feeds: - {ex.Message}");
                        }
                    }

                    // Project clean-up runs last, after all child items were processed, using the
                    // remote ids of the fetched projects.
                    var projectRemoteIds = projects.Select(x => x.RemoteId);
                    await _projectsRepository.CleanupProjectsAsync(organisation.Id, projectRemoteIds);
                }

                // Runs outside any try block, whether or not errors were collected; an exception
                // from here or from project clean-up is not caught and leaves this method.
                await _organisationRepository.UpdateSyncTimestamp(organisation.Id);
            }

            return errors;
        }

        public void Dispose()
        {
        }
    }
}
