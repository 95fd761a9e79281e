/*
 * Record of one feed backed up within a backup run. It keeps its own status, timing and reason,
 * and owns a record for each artifact.
 */
using Velribex.DevOps.Entities.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class BackupFeed : IUpdateableRecord, IBackupRecord
    {

        /// <summary>
        /// Unique Identifier of the record
        /// </summary> 
        [Key]
        public int Id { get; set; }

        public int BackupId { get; set; }
        public virtual BackupEntry Backup { get; set; }
        /// <summary>
        /// ProjectId is nullable, so a feed can hang directly off the backup run with no project
        /// record between them.
        /// </summary>
        public int? ProjectId { get; set; }
        public virtual BackupProject Project { get; set; }
        public BackupStatus Status { get; set; }
        public ArtifactFeedType FeedType { get; set; }
        public string Name { get; set; }
        public string RemoteUrl{ get; set; }
        public string RemoteId { get; set; }
        public string Description { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public TimeSpan? Duration { get; set; }
        public virtual List<BackupFeedArtifact> Artifacts { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// ArtifactCount is stored apart from the Artifacts list, which the constructor starts
        /// empty; neither is computed from the other here.
        /// </summary>
        public int ArtifactCount { get; set; }
        public BackupFeed()
        {
            DateCreated = DateTime.Now;
            Artifacts = new List<BackupFeedArtifact>();
        }
    }
}
