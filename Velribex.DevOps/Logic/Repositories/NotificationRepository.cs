/*
 * Records sent notifications and finds the latest one of a given type. It also builds the outgoing
 * email settings from the stored settings. A missing SMTP server or port yields
 * EmailSettings.Empty rather than a partial configuration.
 */
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Velribex.DevOps.Logic.Repositories
{
    class NotificationRepository : RepositoryBase, INotificationRepository
    {
        private readonly ISettingsRepository _settingsRepository;

        public NotificationRepository(IDataContextFactory datacontext, ISettingsRepository settingsRepository)
            : base(datacontext)
        {
            _settingsRepository = settingsRepository;
        }

        /// <summary>
        /// Sorts by DateCreated ascending and takes the last match, which gives the most recent
        /// entry of that type, or null when none exists. The query's task is returned directly,
        /// without an await.
        /// </summary>
        public Task<NotificationLogEntry> FindLastAsync(NotificationType notificationType)
        {
            return DataContext.Notifications.OrderBy(x => x.DateCreated).LastOrDefaultAsync(x => x.Type.Equals(notificationType));
        }

        public async Task<EmailSettings> FetchSettingsAsync()
        {
            var settings = await _settingsRepository.FindAsync();
                        
            // Either missing part makes the settings unusable, so both are checked before
            // conversion.
            if(settings.SmtpPort == null || string.IsNullOrWhiteSpace(settings.SmtpServer))
            {
                return EmailSettings.Empty; 
            }

            return settings.ToEmailSettings();
        }

        public async Task InsertNotificationLogEntryAsync(NotificationType notificationType, string subject, string description)
        {
            var entry = new NotificationLogEntry
            {
                Type = notificationType,
                Subject = subject,
                Description = description
            };

            // The entry is saved at once, so a later FindLastAsync call for this type can return
            // it.
            DataContext.Notifications.Add(entry);            
            await DataContext.SaveChangesAsync();
        }
    }
}
