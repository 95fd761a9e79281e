/*
 * Record of one package file saved from a feed during a backup. It names the package, version and
 * file, and tracks status and timing through IBackupRecord.
 */
using Velribex.DevOps.Entities.Enums;

using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    /// <summary>
    /// Nuget Package Version
    /// </summary>
    public class BackupFeedArtifact : IUpdateableRecord, IBackupRecord
    {

        /// <summary>
        /// Unique Identifier of the record
        /// </summary> 
        [Key]
        public int Id { get; set; }

        public int FeedId { get; set; }
        public virtual BackupFeed Feed { get; set; }
        public BackupStatus Status { get; set; }
        public string FileName { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// EndTime and Duration are nullable and stay null until something assigns them, so readers
        /// must allow for an unfinished item.
        /// </summary>
        public TimeSpan? Duration { get; set; }
        public string Reason { get; set; }
        public string PackageName { get; set; }
        public string Version { get; set; }
        public BackupFeedArtifact()
        {
            DateCreated = DateTime.Now;
        }
    }
}
