using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The SMTP settings and the log of notifications sent.
/// </summary>
public interface INotificationRepository : IDisposable
{
    Task<EmailSettings> FetchSettingsAsync();
    Task InsertNotificationLogEntryAsync(NotificationType notificationType, string subject, string description);
}
