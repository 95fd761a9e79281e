/*
 * Sends HTML mail over SMTP with MailKit, using settings passed through options, passed directly,
 * or built from separate values. SendEmailAsync builds a MimeMessage with the sender, an optional
 * reply-to, one recipient, the subject, the HTML body and any attachments. It then connects,
 * authenticates if asked, sends and disconnects, and rethrows any failure as
 * InvalidOperationException. SetMessageAsync loads a template into Message and SendAsync sends it,
 * so SetMessageAsync must run first or Message is null. Dispose clears the settings, and sends
 * fail after that.
 */
using Velribex.DevOps.Core.Extensions;
using Velribex.DevOps.Core.Models;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Extensions.Options;
using MimeKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velribex.DevOps.Logic
{
    internal class EmailService : Core.Contracts.IEmailService, IDisposable
    {
        private EmailSettings _emailSettings;

        /// <summary>
        /// The subject and HTML text of the notification set by SetMessageAsync.
        /// </summary>
        public EmailMessage Message { get; private set; }

        public EmailService(IOptions<EmailSettings> emailSettings)
        {
            _emailSettings = emailSettings.Value;
        }

        public EmailService(EmailSettings emailSettings)
        {
            _emailSettings = emailSettings;
        }

        public EmailService(string server, int port, string senderName, string senderEmailAddress, string username, string password, bool useAuthentication)
        {
            _emailSettings = new EmailSettings
            {
                Server = server,
                Port = port,
                SenderName = senderName,
                SenderEmailAddress = senderEmailAddress,
                Username = username,
                Password = password,
                UseAuthentication = useAuthentication
            };
        }

        public async Task SendEmailAsync(string email, string subject, string message, IEnumerable<EmailAttachment> attachments = null)
        {                       
            try
            {
                var emailMessage = new MimeMessage();

                emailMessage.From.Add(new MailboxAddress(_emailSettings.SenderName, _emailSettings.SenderEmailAddress));

                // Reply-To is added only when an address is set; an address of only whitespace
                // counts as unset.
                if (!String.IsNullOrWhiteSpace(_emailSettings.ReplyToEmailAddress))
                {
                    emailMessage.ReplyTo.Add(new MailboxAddress(_emailSettings.ReplyToName, _emailSettings.ReplyToEmailAddress));
                }

                // MailboxAddress.Parse throws on an address it cannot parse, and the catch below
                // turns that into an InvalidOperationException.
                emailMessage.To.Add(MailboxAddress.Parse(email));

                emailMessage.Subject = subject;

                var bodyBuilder = new BodyBuilder
                {
                    HtmlBody = message
                };

                // A null or empty attachment list leaves the body as HTML only.
                if (attachments != null && attachments.Count() > 0)
                {
                    foreach (var attachment in attachments)
                    {
                        bodyBuilder.Attachments.Add(attachment.FileName, attachment.Data);
                    }
                }

                emailMessage.Body = bodyBuilder.ToMessageBody();

                using (SmtpClient smtp = new SmtpClient())
                {
                    // With SecureSocketOptions.Auto, MailKit picks SSL or STARTTLS based on the
                    // port and what the server offers.
                    await smtp.ConnectAsync(_emailSettings.Server, _emailSettings.Port, SecureSocketOptions.Auto);

                    if (_emailSettings.UseAuthentication)
                    {
                        await smtp.AuthenticateAsync(_emailSettings.Username, _emailSettings.Password);
                    }

                    await smtp.SendAsync(emailMessage);
                    await smtp.DisconnectAsync(true);                    
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is kept; the original exception is not attached as the inner
                // exception, so its type and stack trace are lost.
                throw new InvalidOperationException(ex.Message);
            }
        }

        /// <summary>
        /// Loads the template of the notification type: its first line is the subject, the rest the
        /// HTML text.
        /// </summary>
        public Task SetMessageAsync(Entities.Enums.NotificationType notificationType)
        {
            // The split is on the first newline only, so "Welcome\r\n<p>Hi</p>" gives the subject
            // "Welcome" (Trim removes the \r) and the text "<p>Hi</p>". A one-line template gives
            // empty text.
            var lines = this.LoadResourceString($"Templates.{notificationType}.html").Split('\n', 2);
            Message = new EmailMessage { Subject = lines[0].Trim(), Text = lines.Length > 1 ? lines[1].Trim() : string.Empty };
            return Task.CompletedTask;
        }

        public Task SendAsync(string email)
        {
            return SendEmailAsync(email, Message.Subject, Message.Text);
        }

        public class EmailMessage
        {
            public string Subject { get; set; }
            public string Text { get; set; }
        }

        #region IDisposable

        public void Dispose()
        {
            // After this, any send reads the null settings inside the try, so it fails with an
            // InvalidOperationException.
            _emailSettings = null;
        }

        #endregion IDisposable

    }
}
