/*
 * Record of a notification with its type, subject and description. Unlike the other
 * IUpdateableRecord classes here, its constructor leaves DateCreated at the default DateTime.
 */
using Velribex.DevOps.Entities.Enums;

using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velribex.DevOps.Entities
{
    public class NotificationLogEntry : IUpdateableRecord
    {
        public int Id { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        public NotificationType Type { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public NotificationLogEntry()
        {
        }
    }
}
