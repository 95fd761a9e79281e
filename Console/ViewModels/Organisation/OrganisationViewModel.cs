/*
 * Backs the screen that edits one stored organisation connection: its backup settings, schedule
 * and the repositories, work item types, pipelines, wikis and artifact feeds chosen for backup.
 * LoadAsync reads the licence edition, the organisation and its related lists from repositories in
 * one service scope, then reads which areas are supported from a provider built for the
 * organisation. Most properties read and write straight through to the loaded organisation entity
 * and raise change notifications, and the include and exclude commands move items between paired
 * lists by flipping their Exclude flag. UpdateOrgStructure runs a remote structure sync, reports
 * progress through UpdateStatus, then reloads. Nothing is written back until SaveAsync, except
 * feed additions and deletions, which are stored at once.
 */
using Velribex.Common.Activation.BrineRel;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using Console.Enums;
using Console.Helpers;
using NorteNix.MessageBus;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;

#nullable enable

namespace Console.ViewModels.Organisation;

/// <summary>
/// Binding target for a single organisation; most setters assume CurrentOrganisation is loaded and
/// throw through the null-forgiving dereference if it is not.
/// </summary>
public class OrganisationViewModel : ViewModel
{
    #region fields
    /// <summary>
    /// Key of the organisation to load; LoadAsync does nothing while it is below 1, and
    /// DeleteCommand sets it back to 0.
    /// </summary>
    private int _orgId;
    /// <summary>
    /// The entity being edited; nearly every backup property reads and writes its fields directly,
    /// so edits live here until SaveAsync stores it.
    /// </summary>
    private Velribex.DevOps.Entities.Organisation? _currentOrganisation;
    private List<ComboEnumOption<BackupScheduleType>> _scheduleTypes;
    List<ComboEnumOption<StorageMode>> _storageModes;
    /// <summary>
    /// True while UpdateOrgStructure runs; guards against a second sync starting and against
    /// LoadAsync queuing one during the reload that ends a sync.
    /// </summary>
    private bool _isSyncing;
    private ObservableCollection<Project> _projects;
    private ObservableCollection<ArtifactFeed>? _feeds;
    private Project? _selectedProject;
    private Project? _selectedWorkItemProject;
    private Project? _selectedPipelineProject;

    private Repository? _selectedIncludeRepo;
    private List<ComboEnumOption<GitBranchMode>>? _branchBackupModes;
    private List<ComboEnumOption<GitBranchMode>>? _zipBranchBackupModes;
    private Repository? _selectedExcludeRepo;
    private WorkItemType? _selectedExcludedWorkItemType;
    private WorkItemType? _selectedIncludedWorkItemType;
    private ProjectPipeline? _selectedExcludedPipeline;
    private ProjectPipeline? _selectedIncludedPipeline;
    private List<ComboEnumOption<ArtifactFeedType>>? _feedTypes;
    /// <summary>
    /// Only NuGet is handled when a feed is added; the constructor preselects it.
    /// </summary>
    private ArtifactFeedType _selectedFeedType;
    private string? _feedUrl;
    private ArtifactFeed? _selectedFeed;
    /// <summary>
    /// Set by LoadAsync: true for any edition other than Unregistered and Invalid.
    /// </summary>
    private bool _registered;
    /// <summary>
    /// Drives the repository include limit in IncludeCommand and whether BuildScheduleTypes offers
    /// the hourly option.
    /// </summary>
    private ProductEdition _licenceEdition;
    private List<AvailableFeed>? _availableFeeds;
    private AvailableFeed? _selectedAvailableFeed;
    private ProjectWiki? _selectedExcludedWiki;
    private ProjectWiki? _selectedIncludeWiki;
    private List<ProjectWiki>? _wikis;
    private bool _showPreviewFeatures;
    private bool _enableRepos;
    private bool _enableBoards;
    private bool _enablePipelines;
    private bool _enableArtifacts;
    private bool _enableExtensions;
    private bool _enableWiki;
    private IEnumerable<ProjectPipeline>? _pipelines;

    #endregion

    #region events

    /// <summary>
    /// Both events start with an empty delegate so Invoke can be called without a null check even
    /// when nobody has subscribed.
    /// </summary>
    public event EventHandler OnDeleted = delegate { };
    public event EventHandler<bool> OnSyncing = delegate { };

    #endregion

    #region properties

    /// <summary>
    /// The six Enable flags are filled from the provider at the end of LoadAsync and are not stored
    /// on the organisation.
    /// </summary>
    public bool EnableRepos
    {
        get => _enableRepos;
        set
        {
            _enableRepos = value;
            NotifyPropertyChanged(nameof(EnableRepos));
        }
    }

    public bool EnableBoards
    {
        get => _enableBoards;
        set
        {
            _enableBoards = value;
            NotifyPropertyChanged(nameof(EnableBoards));
        }
    }

    public bool EnableArtifacts
    {
        get => _enableArtifacts;
        set
        {
            _enableArtifacts = value;
            NotifyPropertyChanged(nameof(EnableArtifacts));
        }
    }

    public bool EnableWiki
    {
        get => _enableWiki;
        set
        {
            _enableWiki = value;
            NotifyPropertyChanged(nameof(EnableWiki));
        }
    }

    public bool EnablePipeLines
    {
        get => _enablePipelines;
        set
        {
            _enablePipelines = value;
            NotifyPropertyChanged(nameof(EnablePipeLines));
        }
    }

    public bool EnableExtensions
    {
        get => _enableExtensions;
        set
        {
            _enableExtensions = value;
            NotifyPropertyChanged(nameof(EnableExtensions));
        }
    }

    /// <summary>
    /// Plain accessor with no change notification; setting it does not load anything until
    /// LoadAsync is called.
    /// </summary>
    public int OrganisationId
    {
        get => _orgId;
        set => _orgId = value;
    }

    public Velribex.DevOps.Entities.Organisation? CurrentOrganisation
    {
        get => _currentOrganisation;
        // Only a different instance triggers the reset: the name editor closes and every bound
        // property is refreshed at once, since most of them derive from this entity.
        set
        {
            if (_currentOrganisation != value)
            {
                _currentOrganisation = value;
                _editingOrgName = false;
                NotifyAllPropertiesDidChange();
            }
        }
    }

    /// <summary>
    /// Returns null with no organisation; the setter requires one to be loaded.
    /// </summary>
    public string? Name
    {
        get => _currentOrganisation?.Name;
        set
        {
            _currentOrganisation!.Name = value;
            NotifyPropertyChanged(nameof(Name));
        }
    }

    /// <summary>
    /// Falls back to the hosted type when nothing is loaded, so the tooltip and sync message still
    /// have a value.
    /// </summary>
    public OrganisationType OrganisationType =>
        _currentOrganisation != null ? _currentOrganisation.OrganisationType : OrganisationType.AzureDevOps;

    public string OrganisationTypeTooltip
    {
        get
        {
            switch (OrganisationType)
            {
                case OrganisationType.AzureDevOps:
                    return "Azure DevOps (Hosted)";
                case OrganisationType.DevOpsServer:
                    return "Azure DevOps Server (On-Premise)";
                default:
                    return "Hello";
            }
        }
    }

    public string? Url
    {
        // Gives an empty string rather than null when no organisation is loaded.
        get => _currentOrganisation != null ? _currentOrganisation?.Url : "";
        set
        {
            _currentOrganisation!.Url = value;
            NotifyPropertyChanged(nameof(Url));
        }
    }

    public string? PersonalAccessToken
    {
        get => _currentOrganisation?.PAT;
        set
        {
            _currentOrganisation!.PAT = value;
            // Trims and removes every space before storing, so " ab cd " becomes "abcd"; null or
            // blank input is stored as given.
            if (!string.IsNullOrWhiteSpace(_currentOrganisation.PAT))
                _currentOrganisation.PAT = _currentOrganisation.PAT.Trim().Replace(" ", "");
            NotifyPropertyChanged(nameof(PersonalAccessToken));
        }
    }

    public DateTime? PATDate
    {
        get => _currentOrganisation?.PATExpiry;
        set
        {
            _currentOrganisation!.PATExpiry = value;
            NotifyPropertyChanged(nameof(PATDate));
        }
    }

    public bool Enabled
    {
        // The backup flags below all read as false when no organisation is loaded.
        get => _currentOrganisation == null ? false : _currentOrganisation.Enabled;
        set
        {
            _currentOrganisation!.Enabled = value;
            NotifyPropertyChanged(nameof(Enabled));
        }
    }

    public bool BackupArtifacts
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupArtifacts;
        set
        {
            _currentOrganisation!.BackupArtifacts = value;
            NotifyPropertyChanged(nameof(BackupArtifacts));
        }
    }

    /// <summary>
    /// Turning on "all" hides the per-item selector, so ShowArtifactsSelect is notified with it and
    /// the change marks the form dirty.
    /// </summary>
    public bool BackupAllArtifacts
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupAllArtifacts;
        set
        {
            _currentOrganisation!.BackupAllArtifacts = value;
            NotifyPropertiesChanged(nameof(BackupAllArtifacts),
                nameof(ShowArtifactsSelect));
            DataHasChanged = true;
        }
    }

    /// <summary>
    /// Each Show selector is the inverse of its matching BackupAll flag, and the BackupAll setters
    /// notify both together.
    /// </summary>
    public bool ShowArtifactsSelect => !BackupAllArtifacts;

    public bool BackupRepos
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupRepos;
        set
        {
            _currentOrganisation!.BackupRepos = value;
            NotifyPropertyChanged(nameof(BackupRepos));
        }
    }


    public bool BackupAllRepos
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupAllRepos;
        set
        {
            _currentOrganisation!.BackupAllRepos = value;
            NotifyPropertiesChanged(nameof(BackupAllRepos),
                nameof(ShowRepoSelector));
            DataHasChanged = true;
        }
    }

    public bool BackupTags
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupRepoTags;
        set
        {
            _currentOrganisation!.BackupRepoTags = value;
            NotifyPropertyChanged(nameof(BackupTags));
        }
    }

    public bool BackupWorkItems
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupWorkItems;
        set
        {
            _currentOrganisation!.BackupWorkItems = value;
            NotifyPropertiesChanged(nameof(BackupWorkItems));
            DataHasChanged = true;
        }
    }

    public bool BackupAllWorkItems
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupAllWorkItems;
        set
        {
            _currentOrganisation!.BackupAllWorkItems = value;
            NotifyPropertiesChanged(nameof(BackupAllWorkItems), nameof(ShowWorkItemTypeSelector));
            DataHasChanged = true;
        }
    }

    public bool ShowRepoSelector => !BackupAllRepos;

    public bool ShowWorkItemTypeSelector => !BackupAllWorkItems;

    /// <summary>
    /// Besides refreshing Syncing and NotSyncing, raises OnSyncing with the new state for listeners
    /// outside the bindings.
    /// </summary>
    public bool Syncing
    {
        get => _isSyncing;
        set
        {
            _isSyncing = value;
            NotifyPropertiesChanged(nameof(Syncing), nameof(NotSyncing));
            OnSyncing.Invoke(this, value);
        }
    }

    public bool AutoAddNewProjects
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.AutoAddNewProjects;
        set
        {
            _currentOrganisation!.AutoAddNewProjects = value;
            NotifyPropertyChanged(nameof(AutoAddNewProjects));
        }
    }

    public bool AutoAddNewRepos
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.AutoAddNewRepos;
        set
        {
            _currentOrganisation!.AutoAddNewRepos = value;
            NotifyPropertyChanged(nameof(AutoAddNewRepos));
        }
    }

    public bool AutoAddNewWorkItemTypes
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.AutoAddNewWorkItemTypes;
        set
        {
            _currentOrganisation!.AutoAddNewWorkItemTypes = value;
            NotifyPropertyChanged(nameof(AutoAddNewWorkItemTypes));
        }
    }

    /// <summary>
    /// The repo, work item and pipeline project lists are all derived from this collection, so
    /// replacing it refreshes all four bindings.
    /// </summary>
    public ObservableCollection<Project> Projects
    {
        get => _projects;
        set
        {
            _projects = value;
            NotifyPropertiesChanged(nameof(Projects), nameof(RepoProjects), nameof(WorkItemProjects),
                nameof(PipelineProjects));
        }
    }

    public bool IncludeClosedItems
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.IncludeClosedWorkITems;
        set
        {
            // Acts only on an actual change so that re-setting the same value does not clear the
            // sync time.
            if (_currentOrganisation?.IncludeClosedWorkITems != value)
            {
                _currentOrganisation!.IncludeClosedWorkITems = value;
                // Turning closed items on clears the last work item sync time; turning them off
                // keeps it.
                if (value)
                    _currentOrganisation.LastWorkItemSync = null;

                NotifyPropertyChanged(nameof(IncludeClosedItems));
            }
        }
    }

    public bool BackupPipelines
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupPipelines;
        set
        {
            _currentOrganisation!.BackupPipelines = value;
            NotifyPropertyChanged(nameof(BackupPipelines));
        }
    }

    public bool BackupAllPipelines
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupAllPipelines;
        set
        {
            _currentOrganisation!.BackupAllPipelines = value;
            NotifyPropertiesChanged(nameof(BackupAllPipelines), nameof(ShowPipelineSelector));
            DataHasChanged = true;
        }
    }


    public bool ShowPipelineSelector => !BackupAllPipelines;

    public bool ShowPreviewFeatures
    {
        get => _showPreviewFeatures;
        set
        {
            _showPreviewFeatures = value;
            NotifyPropertyChanged(nameof(ShowPreviewFeatures));
        }
    }


    /// <summary>
    /// Binds to the entity's EnableZipModeTwo field under a different name.
    /// </summary>
    public bool EnableAltZipMode
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.EnableZipModeTwo;
        set
        {
            _currentOrganisation!.EnableZipModeTwo = value;
            NotifyPropertiesChanged(nameof(EnableAltZipMode));
            DataHasChanged = true;
        }
    }

    /// <summary>
    /// Same collection as Projects, so pipeline and work item pickers list every project, unlike
    /// RepoProjects.
    /// </summary>
    public ObservableCollection<Project> PipelineProjects => Projects;

    /// <summary>
    /// A new project clears both pipeline selections so none points into the previous project's
    /// list.
    /// </summary>
    public Project? SelectedPipelineProject
    {
        get => _selectedPipelineProject;
        set
        {
            _selectedPipelineProject = value;
            _selectedIncludedPipeline = null;
            _selectedExcludedPipeline = null;
            NotifyPropertiesChanged(nameof(SelectedPipelineProject), nameof(IncludedPipelines), nameof(ExcludedPipelines));
        }
    }

    /// <summary>
    /// Release pipelines come first because true sorts above false when descending, then by name; a
    /// project with build pipeline "a" and release pipeline "z" lists "z", "a". Null when no
    /// project is chosen.
    /// </summary>
    public List<ProjectPipeline>? IncludedPipelines => SelectedPipelineProject?.Pipelines
        .Where(x => x.Exclude.Equals(false))
        .OrderByDescending(x => x.IsReleasePipeline)
        .ThenBy(x => x.Name).ToList();

    public List<ProjectPipeline>? ExcludedPipelines => SelectedPipelineProject?.Pipelines
        .Where(x => x.Exclude.Equals(true))
        .OrderByDescending(x => x.IsReleasePipeline)
        .ThenBy(x => x.Name).ToList();

    /// <summary>
    /// Each selection in a pair clears the other, so at most one of the included and excluded lists
    /// has a selected item, and the commands can tell which way to move.
    /// </summary>
    public ProjectPipeline? SelectedExcludedPipeline
    {
        get => _selectedExcludedPipeline;
        set
        {
            _selectedExcludedPipeline = value;
            _selectedIncludedPipeline = null;
            NotifyPropertiesChanged(nameof(SelectedExcludedPipeline), nameof(SelectedIncludedPipeline));
        }
    }

    public ProjectPipeline? SelectedIncludedPipeline
    {
        get => _selectedIncludedPipeline;
        set
        {
            _selectedIncludedPipeline = value;
            _selectedExcludedPipeline = null;
            NotifyPropertiesChanged(nameof(SelectedIncludedPipeline), nameof(SelectedExcludedPipeline));
        }
    }

    /// <summary>
    /// Moves the selected item by setting Exclude and clearing the selection, then refreshes both
    /// derived lists; the change is stored only on save. The command object is rebuilt on every
    /// read of the property.
    /// </summary>
    public ICommand ExcludePipelineCommand => new DelegateCommand(() =>
    {
        //This will move the pipeline to the exclude list
        SelectedIncludedPipeline!.Exclude = true;
        SelectedIncludedPipeline = null;
        NotifyPropertiesChanged(nameof(IncludedPipelines), nameof(ExcludedPipelines));
        DataHasChanged = true;
    }, () => SelectedIncludedPipeline != null);

    /// <summary>
    /// Reverse of ExcludePipelineCommand; enabled only while an excluded pipeline is selected.
    /// </summary>
    public ICommand IncludePipelineCommand => new DelegateCommand(() =>
    {
        //This will move the pipeline to the include list
        SelectedExcludedPipeline!.Exclude = false;
        SelectedExcludedPipeline = null;
        NotifyPropertiesChanged(nameof(ExcludedPipelines), nameof(IncludedPipelines));
        DataHasChanged = true;
    }, () => SelectedExcludedPipeline != null);

    /// <summary>
    /// Wikis are listed for the whole organisation, not per project, so there is no wiki project
    /// selector.
    /// </summary>
    public List<ProjectWiki>? Wikis
    {
        get => _wikis;
        set
        {
            _wikis = value;
            NotifyPropertiesChanged(nameof(Wikis), nameof(IncludedWikis), nameof(ExcludedWikis));
        }
    }

    /// <summary>
    /// The included and excluded lists are rebuilt from Wikis on every read, filtered by Exclude.
    /// </summary>
    public List<ProjectWiki>? IncludedWikis => Wikis?.Where(x => x.Exclude.Equals(false)).ToList();

    public List<ProjectWiki>? ExcludedWikis => Wikis?.Where(x => x.Exclude.Equals(true)).ToList();

    public ProjectWiki? SelectedExcludedWiki
    {
        get => _selectedExcludedWiki;
        set
        {
            _selectedExcludedWiki = value;
            _selectedIncludeWiki = null;
            NotifyPropertiesChanged(nameof(SelectedExcludedWiki), nameof(SelectedIncludedWiki));
        }
    }

    public ProjectWiki? SelectedIncludedWiki
    {
        get => _selectedIncludeWiki;
        set
        {
            _selectedIncludeWiki = value;
            _selectedExcludedWiki = null;
            NotifyPropertiesChanged(nameof(SelectedIncludedWiki), nameof(SelectedExcludedWiki));
        }
    }

    public bool BackupWiki
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupWikis;
        set
        {
            _currentOrganisation!.BackupWikis = value;
            NotifyPropertyChanged(nameof(BackupWiki));
        }
    }


    public bool BackupAllWikis
    {
        get => _currentOrganisation == null ? false : _currentOrganisation.BackupAllWikis;
        set
        {
            _currentOrganisation!.BackupAllWikis = value;
            NotifyPropertiesChanged(nameof(BackupAllWikis), nameof(ShowWikiSelector));
            DataHasChanged = true;
        }
    }

    public bool ShowWikiSelector => !BackupAllWikis;

    /// <summary>
    /// Wiki moves follow the same pattern as pipelines and repositories: flip Exclude, clear the
    /// selection, refresh both lists, mark dirty.
    /// </summary>
    public ICommand ExcludeWikiCommand => new DelegateCommand(() =>
    {
        //This will move the wiki to the exclude list
        SelectedIncludedWiki!.Exclude = true;
        SelectedIncludedWiki = null;
        NotifyPropertiesChanged(nameof(IncludedWikis), nameof(ExcludedWikis));
        DataHasChanged = true;
    }, () => SelectedIncludedWiki != null);

    public ICommand IncludeWikiCommand => new DelegateCommand(() =>
    {
        //This will move the wiki to the include list
        SelectedExcludedWiki!.Exclude = false;
        SelectedExcludedWiki = null;
        NotifyPropertiesChanged(nameof(ExcludedWikis), nameof(IncludedWikis));
        DataHasChanged = true;
    }, () => SelectedExcludedWiki != null);

    /// <summary>
    /// Only projects with at least one repository are offered for repository selection.
    /// </summary>
    public List<Project>? RepoProjects => Projects?.Where(x => x.Repositories.Count > 0).ToList();

    /// <summary>
    /// Changing project clears both repository selections and refreshes the lists taken from the
    /// new project.
    /// </summary>
    public Project? SelectedProject
    {
        get => _selectedProject;
        set
        {
            _selectedProject = value;
            _selectedIncludeRepo = null;
            _selectedExcludeRepo = null;
            NotifyPropertiesChanged(nameof(SelectedProject), nameof(IncludedRepositories),
                nameof(ExcludedRepositories));
        }
    }

    /// <summary>
    /// Filtered from the selected project's repositories on each read; null with no project, which
    /// IncludeCommand's limit check treats as not allowed.
    /// </summary>
    public List<Repository>? IncludedRepositories => SelectedProject?.Repositories.Where(x => x.Exclude.Equals(false))
        .ToList();

    public List<Repository>? ExcludedRepositories => SelectedProject?.Repositories.Where(x => x.Exclude.Equals(true))
        .ToList();

    public Repository? SelectedExcludedRepo
    {
        get => _selectedExcludeRepo;
        set
        {
            _selectedExcludeRepo = value;
            _selectedIncludeRepo = null;
            NotifyPropertiesChanged(nameof(SelectedExcludedRepo), nameof(SelectedIncludedRepo));
        }
    }

    public Repository? SelectedIncludedRepo
    {
        get => _selectedIncludeRepo;
        set
        {
            _selectedIncludeRepo = value;
            _selectedExcludeRepo = null;
            NotifyPropertiesChanged(nameof(SelectedIncludedRepo), nameof(SelectedExcludedRepo));
        }
    }

    public StorageMode SelectedStorageMode
    {
        get => _currentOrganisation == null ? default : _currentOrganisation.StorageMode;
        set
        {
            _currentOrganisation!.StorageMode = value;
            //If the zip mode is selected and selected git mode is the cache one - change this back to standard.
            if (value == StorageMode.Zip && SelectedBranchMode == GitBranchMode.Checkout_All_Branches)
                SelectedBranchMode = GitBranchMode.Store_Branches_In_A_Seperate_Folder;
            // The branch mode and the two mode panels depend on storage mode, so they are all
            // refreshed here, including after the zip correction above.
            NotifyPropertiesChanged(nameof(SelectedStorageMode));
            NotifyPropertiesChanged(nameof(ShowGitBackupMode));
            NotifyPropertiesChanged(nameof(ShowZipBackupMode));
            NotifyPropertiesChanged(nameof(BranchBackupModes));
            NotifyPropertiesChanged(nameof(SelectedBranchMode));
            //The mode has changed
            DataHasChanged = true;
        }
    }

    /// <summary>
    /// Exactly one of the Git and Zip branch mode panels shows for those two modes; any other mode
    /// shows neither.
    /// </summary>
    public bool ShowGitBackupMode => SelectedStorageMode == StorageMode.Git;

    public bool ShowZipBackupMode => SelectedStorageMode == StorageMode.Zip;

    public List<ComboEnumOption<StorageMode>> StorageModes
    {
        get => _storageModes;
        set
        {
            _storageModes = value;
            NotifyPropertyChanged(nameof(ScheduleTypes));
        }
    }

    /// <summary>
    /// Full branch mode list for Git storage; the zip list is the same minus the cache option.
    /// </summary>
    public List<ComboEnumOption<GitBranchMode>>? BranchBackupModes
    {
        get => _branchBackupModes;
        set
        {
            _branchBackupModes = value;
            NotifyPropertiesChanged(nameof(BranchBackupModes));
        }
    }


    public List<ComboEnumOption<GitBranchMode>>? ZipBranchBackupModes
    {
        get => _zipBranchBackupModes;
        set
        {
            _zipBranchBackupModes = value;
            NotifyPropertiesChanged(nameof(ZipBranchBackupModes));
        }
    }


    /// <summary>
    /// Reads the enum default when no organisation is loaded; writing marks the form dirty.
    /// </summary>
    public GitBranchMode SelectedBranchMode
    {
        get => _currentOrganisation == null ? default : _currentOrganisation.GitBranchMode;
        set
        {
            _currentOrganisation!.GitBranchMode = value;
            NotifyPropertyChanged(nameof(SelectedBranchMode));
            DataHasChanged = true;
        }
    }

    /// <summary>
    /// Same collection as Projects, so every project is offered for work item type selection.
    /// </summary>
    public ObservableCollection<Project> WorkItemProjects => Projects;

    public Project? SelectedWorkItemProject
    {
        get => _selectedWorkItemProject;
        set
        {
            _selectedWorkItemProject = value;
            _selectedIncludedWorkItemType = null;
            _selectedExcludedWorkItemType = null;
            NotifyPropertiesChanged(nameof(SelectedWorkItemProject), nameof(IncludedWorkTypes),
                nameof(ExcludedWorkTypes));
        }
    }

    /// <summary>
    /// Work item types of the selected project whose Exclude flag is false; null when no project is
    /// selected.
    /// </summary>
    public List<WorkItemType>? IncludedWorkTypes => SelectedWorkItemProject?.WorkItemTypes
        .Where(x => x.Exclude.Equals(false))
        .ToList();

    public List<WorkItemType>? ExcludedWorkTypes => SelectedWorkItemProject?.WorkItemTypes.Where(x => x.Exclude.Equals(true))
        .ToList();

    public WorkItemType? SelectedExcludedWorkItemType
    {
        get => _selectedExcludedWorkItemType;
        set
        {
            _selectedExcludedWorkItemType = value;
            _selectedIncludedWorkItemType = null;
            NotifyPropertiesChanged(nameof(SelectedExcludedWorkItemType), nameof(SelectedIncludedWorkItemType));
        }
    }

    public WorkItemType? SelectedIncludedWorkItemType
    {
        get => _selectedIncludedWorkItemType;
        set
        {
            _selectedIncludedWorkItemType = value;
            _selectedExcludedWorkItemType = null;
            NotifyPropertiesChanged(nameof(SelectedIncludedWorkItemType), nameof(SelectedExcludedWorkItemType));
        }
    }

    /// <summary>
    /// Inverse of Syncing, used to disable save and delete during a sync.
    /// </summary>
    public bool NotSyncing => !Syncing;

    /// <summary>
    /// Empty unless a sync is running and the type is known; otherwise the type prefix, " - ", and
    /// the last status passed to UpdateStatus.
    /// </summary>
    public string SyncingMessage
    {
        get
        {
            if (!Syncing) return string.Empty;
            var messagePrefix = string.Empty;
            switch (OrganisationType)
            {
                case OrganisationType.AzureDevOps:
                    messagePrefix = "Updating from Azure DevOps Services";
                    break;
                case OrganisationType.DevOpsServer:
                    messagePrefix = "Updating from Azure DevOps Server";
                    break;
                default:
                    return string.Empty;
            }

            return $"{messagePrefix} - {SyncSection}";
        }
    }

    /// <summary>
    /// Set through UpdateStatus, which also refreshes SyncingMessage; setting it directly raises no
    /// notification.
    /// </summary>
    public string SyncSection { get; set; }

    public List<ComboEnumOption<BackupScheduleType>> ScheduleTypes
    {
        get => _scheduleTypes;
        set
        {
            _scheduleTypes = value;
            NotifyPropertyChanged(nameof(ScheduleTypes));
        }
    }

    /// <summary>
    /// Reads as Daily when no organisation is loaded; writing refreshes OccuranceTerm so the unit
    /// label follows the schedule.
    /// </summary>
    public BackupScheduleType SelectedSchedule
    {
        get => _currentOrganisation == null ? BackupScheduleType.Daily : _currentOrganisation.BackupSchedule;
        set
        {
            _currentOrganisation!.BackupSchedule = value;
            NotifyPropertiesChanged(nameof(SelectedSchedule), nameof(OccuranceTerm));
            DataHasChanged = true;
        }
    }

    /// <summary>
    /// Unit label shown next to the frequency; the texts match the display names built in
    /// BuildScheduleTypes, with "Unit(s)" for any other schedule value.
    /// </summary>
    public string OccuranceTerm
    {
        get
        {
            switch (SelectedSchedule)
            {
                case BackupScheduleType.Daily:
                    return "Day(s)";
                case BackupScheduleType.Hourly:
                    return "Hour(s)";
                case BackupScheduleType.Monthly:
                    return "Month(s)";
                case BackupScheduleType.Weekly:
                    return "Week(s)";
                default:
                    return "Unit(s)";
            }
        }
    }

    /// <summary>
    /// Unlike most setters here, it ignores the value when no organisation is loaded instead of
    /// dereferencing null.
    /// </summary>
    public double Frequency
    {
        get => _currentOrganisation == null ? 0.0 : _currentOrganisation.BackupTimespan;
        set
        {
            if (_currentOrganisation == null) return;
            _currentOrganisation.BackupTimespan = value;
            NotifyPropertyChanged(nameof(Frequency));
        }
    }

    public DateTime? ScheduleStartDate
    {
        get => _currentOrganisation?.BackupStartTime;
        set
        {
            _currentOrganisation!.BackupStartTime = value;
            NotifyPropertyChanged(nameof(ScheduleStartDate));
        }
    }

    public string? OutputFolder
    {
        get => _currentOrganisation?.BackupLocation;
        set
        {
            // A null value is passed through with the null-forgiving operator into a field
            // declared non-nullable.
            _currentOrganisation!.BackupLocation = value!;
            NotifyPropertyChanged(nameof(OutputFolder));
        }
    }

    /// <summary>
    /// Feeds that can still be added, as loaded from the feed repository; AddFeedCommand builds a
    /// stored feed from the chosen one.
    /// </summary>
    public List<AvailableFeed>? AvailableFeeds
    {
        get => _availableFeeds;
        set
        {
            _availableFeeds = value;
            NotifyPropertyChanged(nameof(AvailableFeeds));
        }
    }

    public AvailableFeed? SelectedAvailableFeed
    {
        get => _selectedAvailableFeed;
        set
        {
            _selectedAvailableFeed = value;
            NotifyPropertyChanged(nameof(SelectedAvailableFeed));
        }
    }

    public ObservableCollection<ArtifactFeed>? Feeds
    {
        get => _feeds;
        set
        {
            _feeds = value;
            NotifyPropertyChanged(nameof(Feeds));
        }
    }

    /// <summary>
    /// Selected stored feed; DeleteFeedCommand acts on it and is enabled only while it is set.
    /// </summary>
    public ArtifactFeed? SelectedFeed
    {
        get => _selectedFeed;
        set
        {
            _selectedFeed = value;
            NotifyPropertyChanged(nameof(SelectedFeed), false);
        }
    }

    public List<ComboEnumOption<ArtifactFeedType>>? FeedTypes
    {
        get => _feedTypes;
        set
        {
            _feedTypes = value;
            NotifyPropertyChanged(nameof(ScheduleTypes));
        }
    }

    public ArtifactFeedType SelectedFeedType
    {
        get => _selectedFeedType;
        set
        {
            _selectedFeedType = value;
            NotifyPropertyChanged(nameof(SelectedFeedType));
        }
    }

    public string? FeedUrl
    {
        get => _feedUrl;
        set
        {
            _feedUrl = value;
            NotifyPropertyChanged(nameof(FeedUrl), false);
        }
    }

    #endregion

    #region commands

    /// <summary>
    /// Enabled only when no sync is running and there are unsaved changes. DataHasChanged is
    /// cleared only after a successful save, so a failure leaves the form dirty for a retry.
    /// </summary>
    public ICommand SaveCommand => new DelegateCommand(async () =>
    {
        try
        {
            IsBusy = true;
            await SaveAsync();
            IsBusy = false;
            DataHasChanged = false;
        }
        catch (Exception ex)
        {
            IsBusy = false;
            NotifyErrorOccurred(ex);
        }
    }, () => NotSyncing && DataHasChanged);

    /// <summary>
    /// Deletes after confirmation, then clears the entity and key so the view holds nothing and a
    /// later LoadAsync returns at once.
    /// </summary>
    public ICommand DeleteCommand => new DelegateCommand(async () =>
    {
        try
        {
            if (!await UI.ShowConfirmationDialogAsync("Confirmation Required",
                    "Are you sure you want to delete the selected organisation?"))
                return;
            IsBusy = true;
            // The repository is disposed when the lambda ends, by the using declaration.
            using var orgRepo = ServiceHost.GetRequiredService<IOrganisationRepository>();
            await orgRepo.DeleteOrganisationAsync(_orgId);
            // Clearing the entity raises a refresh of all bound properties before the delete event
            // is raised.
            CurrentOrganisation = null;
            _orgId = 0;
            DataHasChanged = false;
            // Listeners get a null event args; the sender is this view model.
            OnDeleted.Invoke(this, null!);
            IsBusy = false;
        }
        catch (Exception ex)
        {
            IsBusy = false;
            NotifyErrorOccurred(ex);
        }
    }, () => NotSyncing && CurrentOrganisation != null);

    /// <summary>
    /// Runs a sync on demand; UpdateOrgStructure itself returns if a sync is already running or
    /// nothing is loaded.
    /// </summary>
    public ICommand RefreshCommand => new DelegateCommand(async () =>
    {
        try
        {
            await UpdateOrgStructure();
        }
        catch (Exception ex)
        {
            NotifyErrorOccurred(ex);
        }
    });

    /// <summary>
    /// Repository moves follow the same pattern as pipelines: flip Exclude, clear the selection,
    /// refresh both lists, mark dirty.
    /// </summary>
    public ICommand ExcludeCommand => new DelegateCommand(() =>
    {
        //This will move the repo to the exclude list
        SelectedIncludedRepo!.Exclude = true;
        SelectedIncludedRepo = null;
        NotifyPropertiesChanged(nameof(IncludedRepositories), nameof(ExcludedRepositories));
        DataHasChanged = true;
    }, () => SelectedIncludedRepo != null);

    public ICommand IncludeCommand => new DelegateCommand(() =>
    {
        //This will move the repo to the include list
        SelectedExcludedRepo!.Exclude = false;
        SelectedExcludedRepo = null;
        NotifyPropertiesChanged(nameof(ExcludedRepositories), nameof(IncludedRepositories));
        DataHasChanged = true;
    }, () =>
    {
        //Check for editing limits
        if (SelectedExcludedRepo == null ||
            _licenceEdition == ProductEdition.Unregistered ||
            _licenceEdition is ProductEdition.Invalid) return false;
        // Enterprise returns here, before the limit switch below.
        if (_licenceEdition == ProductEdition.Enterprise) return true;
        // Limits count only the included repositories of the selected project. Unregistered and
        // Invalid never allow including, and Enterprise has no limit. Standard stops at 5: with 5
        // already included, 5 < 5 is false. Professional stops at 20, and Free allows one. A null
        // list compares as false, which disables the command.
        switch (_licenceEdition)
        {
            case ProductEdition.Enterprise:
                return true;
            case ProductEdition.Standard:
                return IncludedRepositories?.Count < Contants.StandardRepoLimit;
            case ProductEdition.Professional:
                return IncludedRepositories?.Count < Contants.ProfessionalRepoLimit;
            case ProductEdition.Free:
                return IncludedRepositories?.Count < Contants.FreeRepoLimit;
            default:
                return false;
        }
    });

    /// <summary>
    /// Work item types move between lists by their Exclude flag, like repositories.
    /// </summary>
    public ICommand ExcludeWorkItemTypeCommand => new DelegateCommand(() =>
    {
        //This will move the work item type to the exclude list
        SelectedIncludedWorkItemType!.Exclude = true;
        SelectedIncludedWorkItemType = null;
        NotifyPropertiesChanged(nameof(IncludedWorkTypes), nameof(ExcludedWorkTypes));
        DataHasChanged = true;
    }, () => SelectedIncludedWorkItemType != null);

    public ICommand IncludeWorkItemTypeCommand => new DelegateCommand(() =>
    {
        //This will move the work item type to the include list
        SelectedExcludedWorkItemType!.Exclude = false;
        SelectedExcludedWorkItemType = null;
        NotifyPropertiesChanged(nameof(ExcludedWorkTypes), nameof(IncludedWorkTypes));
        DataHasChanged = true;
    }, () => SelectedExcludedWorkItemType != null);

    /// <summary>
    /// Builds a stored feed from the chosen available feed and adds it to the repository at once,
    /// outside of SaveAsync.
    /// </summary>
    public ICommand AddFeedCommand => new DelegateCommand(async () =>
    {
        try
        {
            if (SelectedAvailableFeed == null)
                throw new Exception("You must select an available feed");
            string feedUrl;
            // Only NuGet has a URL builder; any other type ends in the error handler with a
            // message.
            if (SelectedFeedType == ArtifactFeedType.Nuget)
                feedUrl = SelectedAvailableFeed.GetNuGetUrl(CurrentOrganisation!);
            else
                throw new Exception("Unepxected Package Type");
            // DataHasChanged is put back to this value at the end, since the feed is already
            // stored and is not a pending edit of the organisation.
            var tempChanged = DataHasChanged;
            // A feed counts as a project feed when the available feed has a non-blank project
            // name.
            var newFeed = new ArtifactFeed
            {
                FeedType = SelectedFeedType,
                Url = feedUrl,
                OrganisationId = _orgId,
                RemoteID = SelectedAvailableFeed.RemoteID,
                Name = SelectedAvailableFeed.Name,
                Description = SelectedAvailableFeed.Description,
                ProjectName = SelectedAvailableFeed.ProjectName,
                IsProjectFeed = !string.IsNullOrWhiteSpace(SelectedAvailableFeed.ProjectName),
                ProjectRemoteId = SelectedAvailableFeed.ProjectId
            };

            using var feedRepo = ServiceHost.GetRequiredService<IFeedRepository>();
            await feedRepo.AddAsync(newFeed);
            FeedUrl = string.Empty;
            Feeds!.Add(newFeed);
            NotifyPropertyChanged(nameof(Feeds));
            DataHasChanged = tempChanged;
        }
        catch (Exception ex)
        {
            NotifyErrorOccurred(ex);
        }
    }, () => SelectedAvailableFeed != null);

    /// <summary>
    /// Deletes the stored feed after confirmation, then drops it from the bound collection, keeping
    /// the dirty flag as it was before.
    /// </summary>
    public ICommand DeleteFeedCommand => new DelegateCommand(async () =>
    {
        try
        {
            var response = await UI.ShowConfirmationDialogAsync("Confirm Deletion",
                "Are you sure you want to delete the selected feedd?");
            if (!response)
                return;
            var tempChanged = DataHasChanged;
            using var feedRepo = ServiceHost.GetRequiredService<IFeedRepository>();
            await feedRepo.DeleteAsync(SelectedFeed!.Id);
            Feeds!.Remove(SelectedFeed);
            NotifyPropertyChanged(nameof(Feeds));
            DataHasChanged = tempChanged;
        }
        catch (Exception ex)
        {
            NotifyErrorOccurred(ex);
        }
    }, () => SelectedFeed != null);

    /// <summary>
    /// Opens the organisation's URL only when it is not blank; failures go to the error handler.
    /// </summary>
    public ICommand ShowUrlCommand => new DelegateCommand(() =>
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(Url))
                PlatformHelper.OpenBrowser(Url);
        }
        catch (Exception e)
        {
            NotifyErrorOccurred(e);
        }
    });

    /// <summary>
    /// Opens a fixed help page in the browser.
    /// </summary>
    public ICommand ShowGitBlogCommand => new DelegateCommand(() =>
    {
        try
        {
            PlatformHelper.OpenBrowser("https://www.velribex.com/blog/git-support");
        }
        catch (Exception e)
        {
            NotifyErrorOccurred(e);
        }
    });

    #region editing org name

    /// <summary>
    /// Reset to false whenever a different organisation is assigned.
    /// </summary>
    private bool _editingOrgName;

    public bool EditingOrgName
    {
        get => _editingOrgName;
        set
        {
            _editingOrgName = value;
            NotifyPropertiesChanged(nameof(EditingOrgName), nameof(EditingOrgNameReverse));
        }
    }

    /// <summary>
    /// Inverse of EditingOrgName so a view can bind one element to each state.
    /// </summary>
    public bool EditingOrgNameReverse => !EditingOrgName;

    private List<ComboEnumOption<OrgAction>>? _actionMenu;

    public List<ComboEnumOption<OrgAction>>? ActionMenu
    {
        get => _actionMenu;
        set
        {
            _actionMenu = value;
            NotifyPropertyChanged(nameof(ActionMenu));
        }
    }

    /// <summary>
    /// The selected menu value is cast to OrgAction; IsBusy is cleared on failure because the
    /// action handler sets it before saving and does not clear it when the save throws.
    /// </summary>
    public ICommand HandlerActionMenuCommand => new DelegateCommand(async menuItem =>
    {
        try
        {
            await HandleConnectionActionsAsync((OrgAction)menuItem);
        }
        catch (Exception ex)
        {
            IsBusy = false;
            NotifyErrorOccurred(ex);
        }
    }, () => !Syncing);

    #endregion

    #endregion

    #region ctors

    /// <summary>
    /// Fills the option lists shared by every instance and leaves the form with no pending changes.
    /// </summary>
    public OrganisationViewModel()
    {
        DataHasChanged = false;
        StorageModes = EnumUtils.ToOptions<StorageMode>();
        BranchBackupModes = EnumUtils.ToOptions<GitBranchMode>();
        // Passing the cache mode to ToOptions leaves it out of the zip list.
        ZipBranchBackupModes =
            EnumUtils.ToOptions<GitBranchMode>(GitBranchMode.Checkout_All_Branches); //Removes the option for git cache backup
        FeedTypes = EnumUtils.ToOptions<ArtifactFeedType>();
        SelectedFeedType = ArtifactFeedType.Nuget;
        ActionMenu = BuildActionMenu();
        // Runs before any organisation exists, so the Frequency setter returns without storing.
        Frequency = 10;
    }

    /// <summary>
    /// Records the edition so the schedule list can include the hourly option before any load.
    /// </summary>
    public OrganisationViewModel(ProductEdition edition) : this()
    {
        _licenceEdition = edition;
        BuildScheduleTypes();
    }

    /// <summary>
    /// Schedule types stay null with this constructor until LoadAsync builds them.
    /// </summary>
    public OrganisationViewModel(int organisation) : this()
    {
        _orgId = organisation;
        DataHasChanged = false;
    }

    #endregion

    #region methods

    /// <summary>
    /// Reloads everything for _orgId. Returns at once for a key below 1 or while busy, which also
    /// blocks a reload inside another load.
    /// </summary>
    internal async Task LoadAsync()
    {
        if (_orgId < 1) return;
        if (IsBusy) return;
        try
        {
            IsBusy = true;

            // Clears the lists first so the views do not show the previous data during the load.
            Projects = null;
            Feeds = null;
            Wikis = null;

            // The selection setters also clear their dependent item selections and refresh the
            // derived lists.
            SelectedProject = null;
            SelectedWorkItemProject = null;
            SelectedPipelineProject = null;
            SelectedExcludedWiki = null;
            SelectedIncludedWiki = null;
            SelectedExcludedPipeline = null;
            SelectedIncludedPipeline = null;

            using (var licenceHelper = ServiceHost.GetRequiredService<ILicenceHelper>())
            {
                var edition = await licenceHelper.GetEditionAsync();
                // Invalid is treated like Unregistered, which disables including repositories and
                // hides the hourly schedule.
                if (edition != ProductEdition.Unregistered && edition != ProductEdition.Invalid)
                {
                    _registered = true;
                    _licenceEdition = edition;
                }
                else
                {
                    _registered = false;
                    _licenceEdition = ProductEdition.Unregistered;
                }
            }

            // Rebuilt after the edition is known, so the hourly option matches the current
            // licence.
            BuildScheduleTypes();

            // All repositories come from one scope so they share its services, and they are
            // disposed in reverse order when the blocks end.
            using (var scope = ServiceHost.Scope)
            {
                using (var orgRepo = ServiceHost.GetRequiredService<IOrganisationRepository>(scope))
                {
                    using (var projectsRepo = ServiceHost.GetRequiredService<IProjectsRepository>(scope))
                    {
                        using (var feedsRepo = ServiceHost.GetRequiredService<IFeedRepository>(scope))
                        {
                            using (var wikiRepo = ServiceHost.GetRequiredService<IWikiRepository>(scope))
                            {
                                using (var settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>(scope))
                                {
                                    using (var pipelinesRepo =
                                           ServiceHost.GetRequiredService<IPipelineRepository>(scope))
                                    {
                                        // Preview features come from the global settings, not from
                                        // the organisation.
                                        var settings = await settingsRepo.FindAsync();
                                        ShowPreviewFeatures = settings.EnablePreviwFeatures;

                                        // A missing organisation ends in the error handler with a
                                        // message rather than a partly loaded view.
                                        var data = await orgRepo.FindAsync(_orgId);
                                        if (data == null)
                                            throw new Exception("Connection could not be found");
                                        CurrentOrganisation = data;

                                        // Writing the loaded mode back runs the setter's rule: Zip
                                        // with the cache branch mode is switched to the separate
                                        // folder mode. It also sets DataHasChanged, which is
                                        // cleared below.
                                        this.SelectedStorageMode = CurrentOrganisation.StorageMode;

                                        // The edition is passed to the projects repository along
                                        // with the key.
                                        var projects = await projectsRepo.FindProjectsAsync(_orgId, _licenceEdition);
                                        Projects = projects.ToObservable();

                                        var feeds = await feedsRepo.FindFeedsAsync(_orgId);
                                        Feeds = feeds.ToObservable();

                                        var availFeeds = await feedsRepo.FindAvailableFeedsAsync(_orgId);
                                        AvailableFeeds = availFeeds.ToList();

                                        var wikis = await wikiRepo.FindWikisAsync(_orgId);
                                        Wikis = wikis.ToList();

                                        _pipelines = await pipelinesRepo.FindAllPipelinesAsync(_orgId);


                                        // Loading has replaced every field, so nothing counts as
                                        // an unsaved edit.
                                        DataHasChanged = false;
#pragma warning disable 4014
                                        // The sync is started without awaiting and only when the
                                        // loaded organisation says it needs one. During a sync
                                        // this reload skips it, so the reload at the end of
                                        // UpdateOrgStructure does not start another.
                                        if (!_isSyncing)
                                            Task.Run(async () =>
                                            {
                                                //Call the sync
                                                if (CurrentOrganisation == null || !CurrentOrganisation.NeedsSync)
                                                    return;
                                                await this.UpdateOrgStructure();
                                            });
#pragma warning restore 4014
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reads which areas the provider supports for this organisation's type into the six
            // Enable flags.
            if (CurrentOrganisation != null)
            {
                using (var providerFactory = ServiceHost.GetRequiredService<IDevOpsProviderFactory>())
                {
                    using (var provider = providerFactory.Build(CurrentOrganisation))
                    {
                        EnableArtifacts = provider.EnableArtifacts;
                        EnableBoards = provider.EnableBoards;
                        EnableExtensions = provider.EnableExtensions;
                        EnablePipeLines = provider.EnablePipeLines;
                        EnableRepos = provider.EnableRepos;
                        EnableWiki = provider.EnableWiki;
                    }

                }
            }

            // Cleared once more after the provider flags are set.
            IsBusy = false;
            DataHasChanged = false;
        }
        catch (Exception ex)
        {
            IsBusy = false;
            NotifyErrorOccurred(ex);
        }
    }

    /// <summary>
    /// Syncs the organisation's structure from the remote service, then reloads so the view shows
    /// what the sync stored.
    /// </summary>
    internal async Task UpdateOrgStructure()
    {
        if (CurrentOrganisation == null)
            return;
        // Only one sync at a time; a second call while syncing returns at once.
        if (_isSyncing) return;
        // The unsaved flag is restored after the reload, which would otherwise clear it, so
        // pending edits stay marked on success and on failure.
        var tempChanged = DataHasChanged;
        try
        {
            Syncing = true;
            using var updateTask = ServiceHost.GetRequiredService<ISyncOrganisationTask>();
            // UpdateStatus is passed as the progress callback, so each status reported during the
            // sync shows in SyncingMessage.
            var errors = await updateTask.UpdateStructureAsync(_orgId, this.UpdateStatus);
            if (errors.Any())
            {
                // Errors are joined with a comma and a new line: two errors "a" and "b" become
                // "a," then "b" on the next line.
                var errorStrings = string.Join($", {Environment.NewLine}", errors);
                errorStrings = errorStrings.Trim();
                var message =
                    $"The sync completed by there were some errors: {Environment.NewLine}{Environment.NewLine}{errorStrings}";
                await UI.ShowAlertAsync("Sync completed with errors", message);
            }
            // Called while Syncing is still true, so this reload does not queue another sync.
            await this.LoadAsync();
            Syncing = false;
            DataHasChanged = tempChanged;
        }
        catch (Exception ex)
        {
            DataHasChanged = tempChanged;
            Syncing = false;
            NotifyErrorOccurred(ex);
        }
    }

    /// <summary>
    /// Progress callback for the sync; stores the section text and refreshes the combined message.
    /// </summary>
    public void UpdateStatus(string status)
    {
        SyncSection = status;
        NotifyPropertyChanged(nameof(SyncingMessage));
    }


    /// <summary>
    /// Stores the whole entity and then posts it on the message bus under a fixed key so
    /// subscribers elsewhere can react to the change. Callers handle the dirty flag and errors.
    /// </summary>
    public async Task SaveAsync()
    {
        using var orgRepo = ServiceHost.GetRequiredService<IOrganisationRepository>();
        await orgRepo.UpdateAsync(CurrentOrganisation!);
        // The key is a fixed string; a subscriber must use the same one to receive it.
        MessageBus.Post("E863AD6A-B010-4012-919B-B65F3C04FE9A", CurrentOrganisation);
    }

    /// <summary>
    /// Each entry's value is one of the two cases handled by HandleConnectionActionsAsync.
    /// </summary>
    private List<ComboEnumOption<OrgAction>> BuildActionMenu()
    {
        return new List<ComboEnumOption<OrgAction>>
        {
            new ComboEnumOption<OrgAction>
            {
                Value = OrgAction.QueueBackup, DisplayName = "Queue for Unscheduled Backup"
            },
            new ComboEnumOption<OrgAction>
            {
                Value = OrgAction.ForceFullWorkItemBackup, DisplayName = "Reset work item sync timestamp"
            }
        };
    }

    /// <summary>
    /// Day, week and month are always offered, and hourly only for some editions, so the list is
    /// rebuilt whenever the edition changes.
    /// </summary>
    private void BuildScheduleTypes()
    {
        var tempScheduleTypes = new List<ComboEnumOption<BackupScheduleType>>
        {
            new ComboEnumOption<BackupScheduleType>
                { DisplayName = "Day(s)", Value = BackupScheduleType.Daily },
            new ComboEnumOption<BackupScheduleType>
                { DisplayName = "Week(s)", Value = BackupScheduleType.Weekly },
            new ComboEnumOption<BackupScheduleType>
                { DisplayName = "Month(s)", Value = BackupScheduleType.Monthly }
        };
        // Hourly is inserted first only for Professional and Enterprise, giving Hour, Day, Week,
        // Month. Other editions get Day, Week, Month.
        if (_licenceEdition == ProductEdition.Professional || _licenceEdition == ProductEdition.Enterprise)
            tempScheduleTypes.Insert(0,
                new ComboEnumOption<BackupScheduleType>
                    { DisplayName = "Hour(s)", Value = BackupScheduleType.Hourly });
        // Assigned through the property so the combo box is notified of the new list.
        ScheduleTypes = tempScheduleTypes;
    }
    #endregion

    /// <summary>
    /// Runs a menu action after confirmation; both actions set a flag on the organisation and then
    /// save everything, including unrelated unsaved edits.
    /// </summary>
    public async Task HandleConnectionActionsAsync(OrgAction action)
    {
        switch (action)
        {
            case OrgAction.QueueBackup:
                var result = await UI.ShowConfirmationDialogAsync("Queue backup",
                    $"Would you like to queue this connection for an unscheduled backup? The regular, scheduled, backup will still run at the normal time. \n\nNote: Unsaved changes will be saved. \n\nOk to continue?");
                if (!result) return;
                IsBusy = true;
                // Requests one extra backup by a stored flag; the schedule itself is unchanged.
                CurrentOrganisation!.ForcedBackupRequested = true;
                await SaveAsync();
                IsBusy = false;
                DataHasChanged = false;
                break;
            case OrgAction.ForceFullWorkItemBackup:
                var resetConfirmed = await UI.ShowConfirmationDialogAsync("Reset work item Sync timestamp",
                    $"Resetting the work item sync timestamp will trigger a download of all open work items(and closed ones if enabled).\nThe backup will occur at the regular, scheduled, time.\n\nNote: Unsaved changes will be saved.\n\nOk to continue?");
                if (!resetConfirmed) return;
                IsBusy = true;
                // Clearing the last sync time makes the next scheduled backup fetch all open work
                // items, and closed ones when they are included.
                CurrentOrganisation!.LastWorkItemSync = null;
                await SaveAsync();
                IsBusy = false;
                DataHasChanged = false;
                break;
        }
    }
}
