/*
 * Log record keyed by a Guid that the constructor generates, so each new entry has its key before
 * it is saved. Its Timestamp is local time.
 */
using Velribex.DevOps.Entities.Enums;

using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class LogEntry
    {
        /// <summary>
        /// Unique Identifier of the record
        /// </summary>
        [Key]
        public Guid Id { get; set; }
        public LogEntryType LogType { get; set; }
        public DateTime Timestamp { get; set; }
        public string Description { get; set; }
        public LogEntry()
        {
            Id = Guid.NewGuid();
            Timestamp = DateTime.Now;
        }
    }
}
