using Velribex.Licensing.Api.Core.Contracts;

namespace Velribex.Licensing.Api.Core.Requests
{
    /// <summary>
    /// This is used when a user wants to claim a free licence during the install if
    /// the user had the option in the database enabled.
    /// </summary>
    public class LicenceClaim : ILicenceValidation, ISerialNumberValidation
    {
        /// <summary>
        /// null! only silences nullable warnings. A property the request omits is still null at
        /// runtime, so check before use.
        /// </summary>
        public string SerialNo { get; set; } = null!;

        public string EmailAddress { get; set; } = null!;

        public string Name { get; set; } = null!;

        public string Company { get; set; } = null!;

        public string ServerName { get; set; } = null!;

        public string DabaseName { get; set; } = null!;

        public string ProductName { get; set; } = null!;

        public string ProductVersion { get; set; } = null!;

        public string Edition { get; set; } = null!;
    }
}
