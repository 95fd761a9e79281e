/*
 * Record of one work item saved during a backup. It holds the item's title, type, category, state,
 * raw JSON and file name, and owns its attachment records.
 */
using Velribex.DevOps.Entities.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class BackupWorkItem : IUpdateableRecord , IBackupRecord
    {

        [Key]
        public int Id { get; set; }
        public int ProjectId { get; set; }
        public virtual BackupProject Project { get; set; }
        public string RemoteId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Category { get; set; }
        public string State { get; set; }
        /// <summary>
        /// This single Reason property also satisfies IBackupRecord.Reason, so the same field
        /// serves both the work item data and the backup status.
        /// </summary>
        public string Reason { get; set; }
        public string JsonValue { get; set; }
        public string FileName { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        public virtual List<BackupWorkItemAttachment> Attachments { get; set; }
        public BackupStatus Status { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public TimeSpan? Duration { get; set; }
        /// <summary>
        /// AttachmentsCount is stored apart from the Attachments list, which starts empty.
        /// </summary>
        public int AttachmentsCount { get; set; }
        public BackupWorkItem()
        {
            DateCreated = DateTime.Now;
            Attachments = new List<BackupWorkItemAttachment>();

        }
    }
}
