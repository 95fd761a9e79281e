/*
 * Record of one repository within a backed-up project. It notes the repository type and storage
 * mode, owns the per-branch records, and tracks status and timing.
 */
using Velribex.DevOps.Entities.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class BackupRepo : IUpdateableRecord , IBackupRecord
    {

        [Key]
        public int Id { get; set; }
        public int ProjectId { get; set; }
        public virtual BackupProject Project { get; set; }
        public string RemoteId { get; set; }
        public string Name { get; set; }
        public RepositoryType Type { get; set; }
        /// <summary>
        /// Storage mode is stored on each repo record, separate from the organisation's StorageMode
        /// setting.
        /// </summary>
        public StorageMode StorageMode { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        public virtual List<BackupRepoBranch> Branches { get; set; }
        public BackupStatus Status { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public TimeSpan? Duration { get; set; }
        public string? Reason { get; set; }

        /// <summary>
        /// BranchCount is stored apart from Branches, which starts empty; this class does not keep
        /// the two in step.
        /// </summary>
        public int BranchCount { get; set; }
        public BackupRepo()
        {
            DateCreated = DateTime.Now;
            Branches = new List<BackupRepoBranch>();
        }
    }
}
