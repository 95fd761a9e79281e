/*
 * Builds the EmailSettings used for sending mail from the stored settings, with the fixed sender
 * name "RainyDay Backup Service" and a sender address chosen below.
 */
using Velribex.DevOps.Core.Models;

namespace Velribex.DevOps.Entities
{
    public static class SettingsExtensions
    {
        /// <summary>
        /// The SMTP server and sender that the settings hold; a missing port is the SMTP default.
        /// </summary>
        public static EmailSettings ToEmailSettings(this Settings settings)
        {
            var email = new EmailSettings
            {
                Server = settings.SmtpServer,
                Port = settings.SmtpPort ?? 25,
                UseAuthentication = settings.SmtpUseAuthentication,
                Username = settings.SmtpUsername,
                Password = settings.SmtpPassword,
                SenderName = "RainyDay Backup Service"
            };

            // A from address that is empty or only whitespace counts as unset, so for example " "
            // sends mail from the admin address instead.
            if (!string.IsNullOrWhiteSpace(settings.SmtpFromEmailAddress))
            {
                email.SenderEmailAddress = settings.SmtpFromEmailAddress;
            }
            else
            {
                email.SenderEmailAddress = settings.AdminEmailAddress;
            }

            return email;
        }
    }
}
