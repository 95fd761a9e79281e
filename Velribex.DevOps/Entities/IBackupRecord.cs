/*
 * Status, timing and reason members shared by the Backup* record classes, with EndTime, Duration
 * and Reason nullable.
 */
using Velribex.DevOps.Entities.Enums;

using System;

namespace Velribex.DevOps.Entities
{
    public interface IBackupRecord
    {
        public BackupStatus Status { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public TimeSpan? Duration { get; set; }
        public string? Reason { get; set; }

    }
}
