/*
 * Shows one backup's details in a dialog. LoadAsync reads the preview-feature setting and the
 * backup record by id, then sets BackupEntry, whose setter refreshes every property derived from
 * it. Organisation feeds load separately on a background task and arrive through OrganistionFeeds,
 * with LoadingOrgFeeds marking progress. Choosing a project takes two steps: SelectedProjectId is
 * set first, then LoadProjectDetailsAsync fetches that project into SelectedProject and starts a
 * matching background load of its feeds into ProjectFeeds. The artifact lists are flattened and
 * sorted from whichever feeds are currently held.
 */
using Velribex.DevOps.Entities;
using Velribex.DevOps.Logic.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Mvvm;
using System.Threading.Tasks;

namespace Console.ViewModels.Dialogs
{
    public class BackupDetailViewModel : ViewModel
    {
        /// <summary>
        /// Backup id given to the constructor; it drives the title, the backup query and the
        /// organisation feed query. The parameterless constructor leaves it at 0.
        /// </summary>
        private int _id;
        private bool _showWikiTab;
        private bool _showPipelineTab;
        private BackupProject _selectedProject;
        private BackupEntry backupEntry;
        /// <summary>
        /// Id chosen by the view, kept apart from _selectedProject, which only changes once
        /// LoadProjectDetailsAsync has fetched the project for this id.
        /// </summary>
        private int _selectedProjectId;
        private List<BackupFeed> _orgFeeds;
        private List<BackupFeed> _projectFeeds;
        private bool _loadingOrgFeeds;
        private bool _loadingProjectFeeds;

        public BackupEntry BackupEntry
        {
            get => backupEntry; set
            {
                backupEntry = value;
                // One notice covers everything because OrganisationName, StatusName, the dates,
                // Duration and Projects all read backupEntry and have no setters of their own.
                NotifyAllPropertiesDidChange();
            }
        }
        public string Title => $"Backup Details: {_id}";

        public string OrganisationName => backupEntry?.Organisation.Name;

        public string StatusName => backupEntry?.Status.ToString();
        public string Reason => backupEntry?.Reason;

        /// <summary>
        /// With no entry loaded, both ?. operands give null, which string concatenation treats as
        /// empty, so the result is just " - ".
        /// </summary>
        public string StartDateAndTime => backupEntry?.StartTime.ToShortDateString() + " - " + backupEntry?.StartTime.ToLongTimeString();

        /// <summary>
        /// An EndTime without a value becomes DateTime.MinValue through GetValueOrDefault, so that
        /// minimum date and time is displayed rather than a blank.
        /// </summary>
        public string CompletionDateAndTime => backupEntry?.EndTime.GetValueOrDefault().ToShortDateString() + " - " + backupEntry?.EndTime.GetValueOrDefault().ToLongTimeString();
        public string Duration
        {
            get
            {
                // An empty string covers both cases: no entry loaded yet, and a backup whose
                // duration has no value.
                if (backupEntry is null || !backupEntry.Duration.HasValue)
                    return string.Empty;

                var span = backupEntry.Duration.Value;

                // Each component is padded to two digits, e.g. 1 hour 5 minutes 9 seconds gives
                // 01:05:09.
                return $"{span.Hours:00}:{span.Minutes:00}:{span.Seconds:00}";
            }
        }

        public List<BackupProject> Projects => backupEntry?.Projects;

        public int SelectedProjectId
        {
            get => _selectedProjectId; set
            {
                _selectedProjectId = value;
                NotifyPropertyChanged(nameof(SelectedProjectId));
            }
        }

        public BackupProject SelectedProject
        {
            get => _selectedProject; set
            {
                _selectedProject = value;
                // Description, Repos and WorkItems read _selectedProject, so they are named here.
                // ProjectArtifacts is included too, though it is computed from ProjectFeeds.
                NotifyPropertiesChanged(
                    nameof(SelectedProject),
                    nameof(Description),
                    nameof(Repos),
                    nameof(WorkItems),
                    nameof(ProjectArtifacts));
            }
        }

        public string Description => _selectedProject?.Description;

        public List<BackupRepo> Repos => _selectedProject?.Repositories;

        public List<BackupWorkItem> WorkItems => _selectedProject?.WorkItems;

        public List<BackupFeed> OrganistionFeeds
        {
            get
            {
                return _orgFeeds;
            }
            set
            {
                _orgFeeds = value;
                // OrganisationArtifacts is derived from this list, so it is refreshed along with
                // it.
                NotifyPropertiesChanged(nameof(OrganistionFeeds), nameof(OrganisationArtifacts));
            }
        }

        public List<BackupFeed> ProjectFeeds
        {
            get
            {
                return _projectFeeds;
            }
            set
            {
                _projectFeeds = value;
                NotifyPropertiesChanged(nameof(ProjectFeeds), nameof(ProjectArtifacts));
            }
        }

        /// <summary>
        /// Recomputed on every read. Artifacts from all feeds are merged into one list and sorted
        /// by PackageName, then Version. The result is null until the feed list has been set.
        /// </summary>
        public List<BackupFeedArtifact> OrganisationArtifacts => OrganistionFeeds?.SelectMany(x => x.Artifacts).OrderBy(x => x.PackageName).ThenBy(x => x.Version).ToList();
        public List<BackupFeedArtifact> ProjectArtifacts => ProjectFeeds?.SelectMany(x => x.Artifacts).OrderBy(x => x.PackageName).ThenBy(x => x.Version).ToList();

        public bool ShowWikiTab
        {
            get => _showWikiTab; set
            {
                _showWikiTab = value;
                NotifyPropertyChanged(nameof(ShowWikiTab));
            }
        }

        public bool ShowPipelineTab
        {
            get => _showPipelineTab; set
            {
                _showPipelineTab = value;
                NotifyPropertyChanged(nameof(ShowPipelineTab));
            }
        }

        public bool LoadingOrgFeeds
        {
            get => _loadingOrgFeeds; set
            {
                _loadingOrgFeeds = value;
                NotifyPropertyChanged(nameof(LoadingOrgFeeds));
            }
        }

        public bool LoadingProjectFeeds
        {
            get => _loadingProjectFeeds; set
            {
                _loadingProjectFeeds = value;
                NotifyPropertyChanged(nameof(LoadingProjectFeeds));
            }
        }
        public BackupDetailViewModel()
        {

        }

        public BackupDetailViewModel(int backupId)
        {
            _id = backupId;
        }
        public async Task LoadAsync()
        {
            try
            {
                IsBusy = true;

                using var scope = ServiceHost.Scope;
                using var settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>(scope);
                using var backupRepo = ServiceHost.GetRequiredService<IBackupRepository>(scope);

                var setting = await settingsRepo.FindAsync();

                // A single preview setting controls both tabs.
                ShowPipelineTab = setting.EnablePreviwFeatures;
                ShowWikiTab = setting.EnablePreviwFeatures;

                var backup = await backupRepo.FindAsync(_id);

                // The feed query runs on a pool thread with a repository of its own, since the
                // scope above ends when LoadAsync returns; errors are reported from inside because
                // nothing awaits this task.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        // The flag is cleared on both success and failure, so a loading indicator
                        // is not left on.
                        LoadingOrgFeeds = true;
                        using var feedScope = ServiceHost.Scope;
                        using var feedRepo = ServiceHost.GetRequiredService<IBackupRepository>(feedScope);
                        var orgFeeds = await feedRepo.FindOrganisastionFeedsAsync(_id);
                        // This setter runs on the pool thread, so its change notices are raised
                        // from there.
                        OrganistionFeeds = orgFeeds;
                        LoadingOrgFeeds = false;
                    }
                    catch (Exception ex)
                    {
                        LoadingOrgFeeds = false;
                        NotifyErrorOccurred(ex, "Error Loading organisation feeds");
                    }

                });

                // The entry is assigned after the feed task starts, so the feeds may arrive before
                // or after the main details.
                BackupEntry = backup;

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                NotifyErrorOccurred(ex);
            }

        }

        /// <summary>
        /// Relies on SelectedProjectId being set beforehand; the project and its feeds are both
        /// looked up by that id.
        /// </summary>
        public async Task LoadProjectDetailsAsync()
        {
            try
            {
                IsBusy = true;

                using var scope = ServiceHost.Scope;
                using var settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>(scope);
                using var backupRepo = ServiceHost.GetRequiredService<IBackupRepository>(scope);

                var project = await backupRepo.FindProjectDetails(SelectedProjectId);

                // Like the organisation feeds, this runs unawaited with a repository of its own.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        LoadingProjectFeeds = true;
                        using var feedScope = ServiceHost.Scope;
                        using var feedRepo = ServiceHost.GetRequiredService<IBackupRepository>(feedScope);
                        // SelectedProjectId is read again when this task runs, not captured at the
                        // moment the task was started.
                        var projectFeeds = await feedRepo.FindProjectFeedsAsync(SelectedProjectId);
                        ProjectFeeds = projectFeeds;
                        LoadingProjectFeeds = false;
                    }
                    catch (Exception ex)
                    {
                        LoadingProjectFeeds = false;
                        NotifyErrorOccurred(ex, "Error Loading organisation feeds");
                    }

                });

                // Assigning the project raises notices for its description, repositories and work
                // items in one step.
                SelectedProject = project;

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                NotifyErrorOccurred(ex);
            }

        }
    }
}
