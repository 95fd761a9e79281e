/*
 * Record of one attachment saved with a backed-up work item. It is identified by its remote id,
 * typed by AgileItemAttachmentType, and tracked by status, timing and reason.
 */
using Velribex.DevOps.Core.Models.WorkItems;
using Velribex.DevOps.Entities.Enums;

using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class BackupWorkItemAttachment : IUpdateableRecord , IBackupRecord
    {

        [Key]
        public int Id { get; set; }
        public int WorkItemId { get; set; }
        public virtual BackupWorkItem WorkItem { get; set; }
        public string RemoteId { get; set; }
        public AgileItemAttachmentType Type { get; set; }
        public string FileName { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        public BackupStatus Status { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// EndTime, Duration and Reason are nullable and stay null until assigned.
        /// </summary>
        public TimeSpan? Duration { get; set; }
        public string? Reason { get; set; }
        public BackupWorkItemAttachment()
        {
            DateCreated = DateTime.Now;
        }
    }
}
