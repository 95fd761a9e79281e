/*
 * Contract for the administrator's e-mails: a PAT-expiry notice for an organisation, a test mail
 * with given SMTP settings, an unlicensed notice, and a backup failure from an exception or a
 * message.
 */
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Entities;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The e-mails sent to the administrator.
/// </summary>
public interface INotificationHelper : IDisposable
{
    Task TryNotifyPATExpiryAsync(PATStatus patStatus, Organisation organisation);
    Task SendTestEmailAsync(EmailSettings emailConfig);
    Task NotifyUnlicensedAsync();
    Task NotifyBackupFailureAsync(Exception ex);
    Task NotifyBackupFailureAsync(string msg);
}
