/*
 * Copies one backup entry's id, status, start and end times, duration and reason into get-only
 * properties at construction. The backup log therefore shows a snapshot: later changes to the
 * entity do not reach this view model, which raises no change notifications.
 */
using System;
using System.Mvvm;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;

namespace Console.ViewModels.Backups
{
    /// <summary>
    /// One backup run of an organisation, as the backup log lists it.
    /// </summary>
    public class BackupItemViewModel : ViewModel
    {
        public int Id { get; }
        public BackupStatus Status { get; }
        public DateTime StartTime { get; }
        public DateTime? EndTime { get; }
        public TimeSpan? Duration { get; }
        public string Reason { get; }

        public BackupItemViewModel(BackupEntry backup)
        {
            Id = backup.Id;
            Status = backup.Status;
            StartTime = backup.StartTime;
            EndTime = backup.EndTime;
            Duration = backup.Duration;
            Reason = backup.Reason;
        }
    }
}
