/*
 * Record of one branch or tag saved from a repository during a backup, with its commit id, file
 * name, optional url, status and timing.
 */
using Velribex.DevOps.Entities.Enums;

using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class BackupRepoBranch : IUpdateableRecord , IBackupRecord
    {

        /// <summary>
        /// Unique Identifier of the record
        /// </summary>
        [Key]
        public int Id { get; set; }
        public int RepoId { get; set; }
        public virtual BackupRepo Repo { get; set; }
        public string Name { get; set; }
        public string CommitId { get; set; }
        public string Filename { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }

        public BackupStatus Status { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public TimeSpan? Duration { get; set; }
        public string? Reason { get; set; }

        /// <summary>
        /// IsTag marks a tag that is stored in the same record shape as a branch.
        /// </summary>
        public bool IsTag { get; set; }

        public string? Url { get; set; }

        public BackupRepoBranch()
        {
            // CommitId starts as an empty string rather than null, so it has a value before any
            // commit is known.
            CommitId = string.Empty;
            DateCreated = DateTime.Now;
        }

    }
}
