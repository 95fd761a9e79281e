/*
 * Settings and state for one connected organisation. It holds the connection details, backup
 * schedule and storage choices, a switch for each kind of backup, and the projects, feeds and
 * backup runs it owns. Two unmapped properties work out from stored dates whether a backup is due
 * and whether a sync is due. The constructor sets defaults that turn on every kind of backup and
 * every auto-add option.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Entities.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velribex.DevOps.Entities
{
    public class Organisation : IUpdateableRecord, IOrganisation
    {
        /// <summary>
        /// Unique Identifier for the organisation
        /// </summary>

        public int Id { get; set; }
        public OrganisationType OrganisationType { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public bool Enabled { get; set; }
        public virtual List<Project> Projects { get; set; }
        public string PAT { get; set; }
        public DateTime? PATExpiry { get; set; }
        public  BackupScheduleType BackupSchedule { get; set; }
        public  double BackupTimespan { get; set; }
        public DateTime? BackupStartTime { get; set; }
        public  GitBranchMode GitBranchMode { get; set; }
        public  StorageMode StorageMode { get; set; }
        public string BackupLocation { get; set; }
        public bool BackupRepos { get; set; }
        public bool BackupAllRepos { get; set; }
        public bool BackupRepoTags { get; set; }
        public bool BackupArtifacts { get; set; }
        public bool BackupAllArtifacts { get; set; }
        public bool BackupWorkItems { get; set; }
        public bool BackupAllWorkItems { get; set; }
        public bool BackupWikis { get; set; }
        public bool BackupAllWikis { get; set; }
        public bool BackupPipelines { get; set; }
        public bool BackupAllPipelines { get; set; }
        public DateTime? LastSynced { get; set; }
        public DateTime? NextBackup { get; set; }
        public virtual List<AvailableFeed> AvailableFeeds { get; set; }
        public virtual List<ArtifactFeed> Feeds { get; set; }

        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }

        public bool AutoAddNewProjects { get; set; }
        public bool AutoAddNewRepos { get; set; }
        public bool AutoAddNewWorkItemTypes { get; set; }

        [NotMapped]
        public bool IsPendingBackup
        {
            get
            {
                // A backup is due when the organisation has never been backed up and
                // BackupStartTime has passed, or when NextBackup has passed. A null date makes its
                // comparison false. Example: LastBackedUp null and BackupStartTime an hour ago
                // gives true; LastBackedUp set and NextBackup null gives false.
                return (LastBackedUp == null && BackupStartTime < DateTime.Now) || NextBackup < DateTime.Now;
            }
        }

        [NotMapped]
        public bool NeedsSync
        {
            get
            {
                // A null LastSynced returns true here, which also keeps the cast on the next
                // statement from failing.
                if (LastSynced == null) return true;

                // Sync again once more than 60 minutes have passed.
                return ((DateTime)LastSynced).Since().TotalMinutes > 60;
            }
        }
        public bool IncludeClosedWorkITems { get; set; }
        public DateTime? LastWorkItemSync { get; set; }
 
        public int? LastBackupId { get; set; }
        public DateTime? LastBackedUp { get; set; }
        public BackupStatus BackupStatus { get; set; }

        public virtual List<BackupEntry> Backups { get; set; }
        public bool ForcedBackupRequested { get; set; }
        
        public bool EnableZipModeTwo { get; set; }

        public Organisation()
        {
            OrganisationType = OrganisationType.AzureDevOps;
            DateCreated = DateTime.Now;
            // The collections start empty, so projects, feeds and backups can be added without
            // null checks.
            Projects = new List<Project>();
            Feeds = new List<ArtifactFeed>();
            Backups = new List<BackupEntry>();
            BackupSchedule = BackupScheduleType.Daily;
            // Defaults are a daily schedule with BackupTimespan set to 1, every backup kind and
            // auto-add switch on, and status NeverBackedUp. LastBackedUp stays null, so
            // IsPendingBackup turns on BackupStartTime until a backup is recorded. BackupRepoTags,
            // IncludeClosedWorkITems, ForcedBackupRequested and EnableZipModeTwo are left false.
            BackupTimespan = 1;
            AvailableFeeds = new List<AvailableFeed> { };
            BackupRepos = true;
            BackupWorkItems = true;
            BackupArtifacts = true;
            BackupWikis = true;
            BackupPipelines = true;
            BackupAllArtifacts = true;
            BackupAllRepos = true;
            BackupAllWorkItems = true;
            BackupAllPipelines = true;
            BackupAllWikis = true;
            AutoAddNewProjects= true;
            AutoAddNewRepos= true;
            AutoAddNewWorkItemTypes= true;
            BackupStatus = BackupStatus.NeverBackedUp;
        }

    }
}
