/*
 * Record of one project within a backup run. It groups the repository, work item and feed records
 * it owns, and keeps its own status, timing, reason and stored counts.
 */
using Velribex.DevOps.Entities.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class BackupProject : IUpdateableRecord , IBackupRecord
    {

        /// <summary>
        /// Unique Identifier of the record
        /// </summary>
        [Key]
        public int Id { get; set; }

        public int BackupId { get; set; }
        public virtual BackupEntry Backup { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// RemoteId is a Guid here, while the repo and work item records under it keep their remote
        /// ids as strings.
        /// </summary>
        public Guid RemoteId { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }

        /// <summary>
        /// The null-forgiving initialiser only silences nullable warnings; the value is still null
        /// until it is assigned.
        /// </summary>
        public string ProjectLocation { get; set; } = null!;

        public virtual List<BackupRepo> Repositories { get; set; }
        public virtual List<BackupWorkItem> WorkItems { get; set; }
        public virtual List<BackupFeed> Feeds { get; set; }
        public BackupStatus Status { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public TimeSpan? Duration { get; set; }
        public string? Reason { get; set; }

        public int RepoCount { get; set; }
        public int WorkItemCount { get; set; }
        public int ArtifactCount { get; set; }
        public int BranchCount { get; set; }

        public BackupProject()
        {
            DateCreated = DateTime.Now;
            // All three child lists start empty so callers can add to them at once; the counts
            // below are set separately.
            Repositories = new List<BackupRepo>();
            WorkItems = new List<BackupWorkItem>();
            Feeds = new List<BackupFeed>();
        }
    }
}
