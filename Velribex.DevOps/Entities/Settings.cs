using Velribex.DevOps.Entities.Enums;

using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    /// <summary>
    /// Object containing program wide settings for the system
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Single-row table; Default uses Id 1.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Username for ui login
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Administrative password
        /// </summary>
        public string AdminPassword { get; set; }

        /// <summary>
        /// If true, system settings / first run have been configured
        /// </summary>
        public bool IsConfigured { get; set; }

        /// <summary>
        /// Smtp server for notifications
        /// </summary>
        public string SmtpServer { get; set; }

        public int? SmtpPort { get; set; }

        public string SmtpUsername { get; set; }

        public string SmtpPassword { get; set; }
        public string SmtpFromEmailAddress { get; set; }

        /// <summary>
        /// Version text stored with the settings row.
        /// </summary>
        public string VersionNo { get; set; }
        public bool SmtpUseAuthentication { get; set; }
        public string SerialNo { get; set; }
        public string Licence { get; set; }
        public string LicenceSalt { get; set; }
        public string LicenceeName { get; set; }
        public string LicenceeCompany { get; set; }
        public string LicenceeEmailAddresss { get; set; }

        public DateTime? DatabaseModelUpdated { get; set; }
        /// <summary>
        /// Required, so a Settings row cannot be validated or saved until an admin email address is
        /// set.
        /// </summary>
        [Required]
        public string AdminEmailAddress { get; set; }
        public bool Registered { get; set; }
        public DateTime? LicenceExpiry { get; set; }
        public LoggingLevel LoggingLevel { get; set; }
        public LicenceType LicenceType { get; set; }
        public string? Edition { get; set; }
        public string? SerialToken { get; set; }
        public string? LicenceToken { get; set; }
        public bool EnablePreviwFeatures { get; set; }
        public bool IsSubscription { get; set; }
        /// <summary>
        /// Default setup object
        /// </summary>
        public Settings()
        {
            // Each new object stamps the model update time with the local time.
            DatabaseModelUpdated = DateTime.Now;
        }

        /// <summary>
        /// Returns default settings object
        /// </summary>
        public static Settings Default
        {
            get
            {
                // Only the key is set; every other field keeps its type default, so IsConfigured
                // is false and the first-run setup is still to be done.
                return new Settings()
                {
                    Id = 1
                };
            }
        }
    }
}
