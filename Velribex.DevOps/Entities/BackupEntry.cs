/*
 * Top-level record of one backup run for an organisation. It holds the run's status, start and end
 * times, duration and reason, the project and feed records it owns, and a stored count for each
 * kind of item.
 */
using Velribex.DevOps.Entities.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class BackupEntry : IUpdateableRecord , IBackupRecord
    {

        [Key]
        public int Id { get; set; }
        public BackupStatus Status { get; set; }

        public int OrganisationId { get; set; }
        public virtual Organisation Organisation { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }

        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public TimeSpan? Duration { get; set; }
        public virtual List<BackupProject> Projects { get; set; }
        public virtual List<BackupFeed> Feeds { get; set; }
        /// <summary>
        /// The counts are plain stored integers; nothing in this class derives them from Projects
        /// or Feeds.
        /// </summary>
        public int ProjectCount { get; set; }
        public int RepoCount { get; set; }
        public int BranchCount { get; set; }
        public int WorkItemsCount { get; set; }
        public int ArtifactCount { get; set; }
        public int WikiCount { get; set; }
        public int PipelineCount { get; set; }
        public string Reason { get; set; }
        public BackupEntry()
        {
            DateCreated = DateTime.Now;
            // Both child lists start empty rather than null, so items can be added straight after
            // construction.
            Projects = new List<BackupProject>();
            Feeds = new List<BackupFeed>();
        }

    }
}
