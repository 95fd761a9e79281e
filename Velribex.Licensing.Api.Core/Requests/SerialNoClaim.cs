/*
 * Request to claim a serial number, passed through ISerialNumberValidation, with two flags of its
 * own and no Edition.
 */
using Velribex.Licensing.Api.Core.Contracts;

namespace Velribex.Licensing.Api.Core.Requests
{
    public class SerialNoClaim : ISerialNumberValidation
    {
        public string SerialNo { get; set; } = null!;

        public string EmailAddress { get; set; } = null!;

        public string Name { get; set; } = null!;

        public string Company { get; set; } = null!;

        public string ServerName { get; set; } = null!;

        public string DabaseName { get; set; } = null!;

        /// <summary>
        /// EmailLicence and FreeLicence are plain bools, so they are false whenever the sender
        /// leaves them out.
        /// </summary>
        public bool EmailLicence { get; set; }

        public string ProductName { get; set; } = null!;

        public string ProductVersion { get; set; } = null!;

        public bool FreeLicence { get; set; }
    }
}
