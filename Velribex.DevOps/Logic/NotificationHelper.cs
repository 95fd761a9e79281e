/*
 * Sends templated email notifications to the administrator address in settings and logs each one
 * sent. Public entry points load settings, build a dictionary that maps placeholder tokens to
 * values, and pass it with a notification type to SendNotificationAsync. That method resolves mail
 * settings, loads the type's template through EmailService, substitutes tokens into subject and
 * body, sends, then writes a log entry. Every dictionary starts from BuildSystemDictionary's
 * product name, version and timestamp, with PAT, licence or error fields added on top.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Logic.Templates;
using Microsoft.VisualStudio.Services.Common;

namespace Velribex.DevOps.Logic
{
    /// <inheritdoc/>
    internal class NotificationHelper : IDisposable, INotificationHelper
    {
        private readonly INotificationRepository _notificationRepository;
        private readonly ISettingsRepository _settingsRepository;

        public NotificationHelper(INotificationRepository notificationRepository, ISettingsRepository settingsRepository)
        {
            _notificationRepository = notificationRepository;
            _settingsRepository = settingsRepository;
        }

        public void Dispose()
        {
        }

        /// <inheritdoc/>
        public async Task TryNotifyPATExpiryAsync(PATStatus patStatus, Organisation organisation)
        {
            var settings = await _settingsRepository.FindAsync();
            // The three handled statuses fill the same organisation name and PAT expiry values and
            // differ only in template; any other status sends nothing, though settings are still
            // read first. Each case reads PATExpiry.Value, so the organisation must have an expiry
            // date set, or Nullable.Value throws InvalidOperationException.
            switch (patStatus)
            {
                case PATStatus.Expired:
                    {
                        var valueSet = BuildSystemDictionary(settings);
                        valueSet.Add(PlaceHolders.Organisation.Name, organisation.Name);
                        valueSet.Add(PlaceHolders.Organisation.PATExpiryDate, organisation.PATExpiry.Value.ToShortDateString());

                        await SendNotificationAsync(NotificationType.PATExpired, settings.AdminEmailAddress, valueSet);
                        break;
                    }
                case PATStatus.Expiring:
                    {
                        var valueSet = BuildSystemDictionary(settings);
                        valueSet.Add(PlaceHolders.Organisation.Name, organisation.Name);
                        valueSet.Add(PlaceHolders.Organisation.PATExpiryDate, organisation.PATExpiry.Value.ToShortDateString());

                        await SendNotificationAsync(NotificationType.PATExpiring, settings.AdminEmailAddress, valueSet);

                        break;
                    }
                case PATStatus.Invalid:
                    {
                        var valueSet = BuildSystemDictionary(settings);
                        valueSet.Add(PlaceHolders.Organisation.Name, organisation.Name);
                        valueSet.Add(PlaceHolders.Organisation.PATExpiryDate, organisation.PATExpiry.Value.ToShortDateString());

                        await SendNotificationAsync(NotificationType.PATInvalid, settings.AdminEmailAddress, valueSet);
                        break;
                    }

                default:
                    break;
            }
        }

        /// <inheritdoc/>
        public async Task SendTestEmailAsync(EmailSettings emailConfig)
        {
            var settings = await _settingsRepository.FindAsync();
            // Passes the supplied mail settings through, so the test goes out over the
            // configuration being tried rather than the one stored by the repository.
            await SendNotificationAsync(Entities.Enums.NotificationType.SettingsTest, settings.AdminEmailAddress, BuildSystemDictionary(settings), emailConfig);
        }

        public async Task NotifyUnlicensedAsync()
        {
            var settings = await _settingsRepository.FindAsync();
            await SendNotificationAsync(Entities.Enums.NotificationType.NotLicenced, settings.AdminEmailAddress, BuildLicenceDictionary(settings));
        }

        public Task NotifyBackupFailureAsync(Exception ex)
        {
            // Flattens the exception into text with ToFullErrorString and reuses the string
            // overload.
            return NotifyBackupFailureAsync(ex.ToFullErrorString());
        }

        public async Task NotifyBackupFailureAsync(string msg)
        {
            var settings = await _settingsRepository.FindAsync();
            var exMsg = msg.Trim();
            // Environment.NewLine is replaced first so a Windows "\r\n" becomes a single <br />
            // instead of leaving a stray "\r"; the second replace catches bare "\n" breaks, e.g.
            // "a\r\nb\nc" becomes "a<br />b<br />c".
            exMsg = exMsg.Replace(Environment.NewLine, "<br />").Replace("\n", "<br />");
           
            await SendNotificationAsync(NotificationType.BackupFailureWarning, settings.AdminEmailAddress, BuildExceptionDictionary(settings, exMsg));
        }

        private async Task SendNotificationAsync(NotificationType notificationType, string recieverEmailAddress, Dictionary<string, string> valueSet = null, EmailSettings emailConfig = null)
        {
            if (emailConfig == null)
            {
                // A null argument means use the stored mail settings; in this class only the test
                // email passes its own.
                emailConfig = await _notificationRepository.FetchSettingsAsync();
            }
            // No mail server is configured yet, so there is nothing to send through.
            if (emailConfig == EmailSettings.Empty) return;

            using var emailService = new EmailService(emailConfig);
            // The template must be loaded before substitution, since Subject and Text come from
            // it.
            await emailService.SetMessageAsync(notificationType);

            // With no value set, the template text is sent as stored, tokens included.
            if (valueSet != null)
            {
                emailService.Message.Subject = UpdatePlaceHolders(emailService.Message.Subject, valueSet);
                emailService.Message.Text = UpdatePlaceHolders(emailService.Message.Text, valueSet);
            }
            // Sending comes before logging, so a send that throws leaves no log entry; the logged
            // body is prefixed with the recipient.
            await emailService.SendAsync(recieverEmailAddress);

            await _notificationRepository.InsertNotificationLogEntryAsync(notificationType, emailService.Message.Subject, $"To: {recieverEmailAddress}{Environment.NewLine}{emailService.Message.Text}");
        }

        /// <summary>
        /// Same as the string overload, but takes the error text from the whole exception through
        /// ToFullErrorString.
        /// </summary>
        private Dictionary<string, string> BuildExceptionDictionary(Settings settings, Exception ex)
        {
            var values = BuildSystemDictionary(settings);
            var fields = new Dictionary<string, string>()
            {
                { PlaceHolders.System.ErrorMessage, ex.ToFullErrorString() }
            };
            values.AddRange(fields);
            return values;
        }

        private Dictionary<string, string> BuildExceptionDictionary(Settings settings, string exMsg)
        {
            var values = BuildSystemDictionary(settings);
            var fields = new Dictionary<string, string>()
            {
                { PlaceHolders.System.ErrorMessage, exMsg }
            };
            values.AddRange(fields);
            return values;
        }

        /// <summary>
        /// The settings argument is not read here; the values come from constants, the assembly
        /// version and the clock, in UTC as the "R" format's GMT suffix says.
        /// </summary>
        private Dictionary<string, string> BuildSystemDictionary(Settings settings)
        {
            var valueSet = new Dictionary<string, string>()
            {
                { PlaceHolders.System.ProductName, "RainyDay Backup Service" },
                { PlaceHolders.System.ProductVersion, RainyDayVariables.Version.ToString(2) },
                { PlaceHolders.System.DateStamp, DateTime.UtcNow.ToString("R",CultureInfo.CurrentCulture) }
            };

            return valueSet;
        }

        /// <summary>
        /// An unlicensed install has no expiry date, which leaves that placeholder blank.
        /// </summary>
        private Dictionary<string, string> BuildLicenceDictionary(Settings settings)
        {
            var valueSet = BuildSystemDictionary(settings);
            // Licence fields are added on top of the system values, so one dictionary fills both
            // kinds of token.
            var fields = new Dictionary<string, string>()
            {
                { PlaceHolders.Licence.ExpiryDate, settings.LicenceExpiry?.ToString("R",CultureInfo.CurrentCulture) },
                { PlaceHolders.Licence.LicenceeName, settings.LicenceeName },
                { PlaceHolders.Licence.LicenceeCompany, settings.LicenceeCompany }
            };
            valueSet.AddRange(fields);
            return valueSet;
        }

        private string UpdatePlaceHolders(string message, Dictionary<string, string> valueSet)
        {
            var msg = message;
            // Replaces every occurrence of each token in turn: "{OrgName} PAT ends
            // {PATExpiryDate}" with OrgName "Alpha" gives "Alpha PAT ends " followed by the
            // formatted date. A null value makes string.Replace remove the token.
            foreach (var key in valueSet.Keys)
            {
                msg = msg.Replace(key, valueSet[key]);
            }
            return msg;
        }
    }
}
