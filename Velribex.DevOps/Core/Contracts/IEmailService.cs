/*
 * Contract for sending an HTML email to one address asynchronously, with optional attachments.
 */
using Velribex.DevOps.Core.Models;

namespace Velribex.DevOps.Core.Contracts
{
  public interface IEmailService
  {
    Task SendEmailAsync(string email, string subject, string htmlMessage, IEnumerable<EmailAttachment> attachments = null);
  }

}
