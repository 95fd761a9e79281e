namespace Velribex.DevOps.Core.Models
{
    /// <summary>
    /// The SMTP server and sender that notifications are sent through.
    /// </summary>
    public class EmailSettings
    {
        /// <summary>
        /// The one instance that stands for "no mail server configured".
        /// </summary>
        public static EmailSettings Empty { get; } = new EmailSettings();

        public string Server { get; set; }
        public int Port { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string ReplyToName { get; set; }
        public string ReplyToEmailAddress { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool UseAuthentication { get; set; }
    }
}
