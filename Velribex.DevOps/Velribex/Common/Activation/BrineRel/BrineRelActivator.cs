/*
 * Checks a Portable.Licensing licence string against the caller's installation and customer
 * details. CheckLicence first verifies expiry and signature. It then compares salted MD5 hashes of
 * the serial number, server, database and edition with attributes stored in the licence, checks
 * the major version unless the licence is a subscription, and matches the customer's name, email
 * and company. Every public method reloads the licence from the stored string, and ResolveValue is
 * the one hashing routine shared by the checks and by edition lookup.
 */
using LicenceConfig;
using Portable.Licensing;
using Portable.Licensing.Validation;
using Strings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Velribex.Common.Activation.BrineRel
{
    public class BrineRelActivator
    {
        /// <summary>
        /// Serialized licence text given to the constructor and parsed again on every call.
        /// </summary>
        private readonly string _licenceValue;
        private static readonly string SALT = LicenceDefaults.GetSalt();
        private static readonly string SEPARATOR = StringPool.PooledString20();
        private static readonly string ENCODING = StringPool.PooledString21();
        public BrineRelActivator(string licenceValue)
        {
            _licenceValue = licenceValue;
        }
        /// <summary>
        /// Returns an overall result together with the list of every individual failure found; on
        /// success the list is empty.
        /// </summary>
        public (ValidationResult result, List<ValidationResult> resultFailureStages) ValidateLicence(string serialNo, string username, string emailAddress, string company, string version, string server, string database, string edition, bool isSubscription)
        {
            return CheckLicence(serialNo, username, emailAddress, company, version, server, database, edition, isSubscription);
        }
        public DateTime GetExpiryDate()
        {
            License license = Portable.Licensing.License.Load(_licenceValue);
            return license.Expiration;
        }
        public bool CheckLicenceIsATrial()
        {
            License license = Portable.Licensing.License.Load(_licenceValue);
            return license.Type == LicenseType.Trial;
        }
        public Edition GetEdition()
        {
            return ResolveEdition();
        }
        private (ValidationResult, List<ValidationResult>) CheckLicence(string serialNo, string username, string emailAddress, string company, string version, string server, string database, string edition, bool isSubscription)
        {
            List<ValidationResult> failedValidationReasons = new List<ValidationResult>();
            License license = Portable.Licensing.License.Load(_licenceValue);
            // Runs the library's expiry and signature checks, using the vendor value from
            // LicenceDefaults as the signature key, and any failure stops validation before
            // attributes are read.
            if (license.Validate().ExpirationDate().And().Signature(LicenceDefaults.GetVendorName()).AssertValidLicense().Any())
            {
                // The same validation runs a second time to tell an expired licence apart from any
                // other failure, so exactly one reason is recorded.
                if (license.Validate().ExpirationDate().And().Signature(LicenceDefaults.GetVendorName()).AssertValidLicense().OfType<LicenseExpiredValidationFailure>().Any())
                {
                    failedValidationReasons.Add(ValidationResult.Expired);
                }
                else
                {
                    failedValidationReasons.Add(ValidationResult.InvalidLicence);
                }
            }
            if (failedValidationReasons.Any())
            {
                return (ValidationResult.InvalidLicence, failedValidationReasons);
            }
            // Inputs are hashed with ResolveValue so they can be compared with the hashed values
            // stored as additional attributes.
            string cryptedSerialNo = ResolveValue(serialNo);
            string cryptedServer = ResolveValue(server);
            string cryptedDb = ResolveValue(database);
            string cryptedEdition = ResolveValue(edition);
            string licencedCryptedSerialNo = license.AdditionalAttributes.Get(StringPool.PooledString15());
            string licencedCryptedVersion = license.AdditionalAttributes.Get(StringPool.PooledString16());
            string licencedCryptedServer = license.AdditionalAttributes.Get(StringPool.PooledString17());
            string licencedCryptedDb = license.AdditionalAttributes.Get(StringPool.PooledString18());
            string licencedCryptedEdition = license.AdditionalAttributes.Get(StringPool.PooledString19());
            // A missing attribute counts as a mismatch rather than causing a throw.
            bool serialNoIsValid = licencedCryptedSerialNo != null && cryptedSerialNo.Equals(licencedCryptedSerialNo);
            bool serverIsValid = licencedCryptedServer != null && cryptedServer.Equals(licencedCryptedServer);
            bool dbIsValid = licencedCryptedDb != null && cryptedDb.Equals(licencedCryptedDb);
            bool editionIsValid = licencedCryptedEdition != null && cryptedEdition.Equals(licencedCryptedEdition);
            if (!serialNoIsValid)
            {
                failedValidationReasons.Add(ValidationResult.InvalidSerialNo);
            }
            if (!serverIsValid)
            {
                failedValidationReasons.Add(ValidationResult.InvalidServer);
            }
            if (!dbIsValid)
            {
                failedValidationReasons.Add(ValidationResult.InvalidDatabaseName);
            }
            if (!editionIsValid)
            {
                failedValidationReasons.Add(ValidationResult.InvalidEdition);
            }
            // Only the major number counts: running 3.1 against a licence for 2.5 fails, while 2.9
            // against 2.0 passes. The stored version is parsed as plain text, and a missing or
            // malformed value makes the Version constructor throw out of this method.
            if (!isSubscription)
            {
                Version floatingVersion = new Version(version);
                Version licencedFloatingVersion = new Version(licencedCryptedVersion);
                if (floatingVersion.Major > licencedFloatingVersion.Major)
                {
                    failedValidationReasons.Add(ValidationResult.LicencedToPreviousVersion);
                }
            }
            Customer customer = license.Customer;
            // Customer fields are matched with an ordinal, case-insensitive comparison.
            if (!customer.Name.Equals(username, StringComparison.OrdinalIgnoreCase))
            {
                failedValidationReasons.Add(ValidationResult.InvalidUsername);
            }
            if (!customer.Email.Equals(emailAddress, StringComparison.OrdinalIgnoreCase))
            {
                failedValidationReasons.Add(ValidationResult.InvalidEmail);
            }
            if (!customer.Company.Equals(company, StringComparison.OrdinalIgnoreCase))
            {
                failedValidationReasons.Add(ValidationResult.InvalidCustomerData);
            }
            // Any failure from the serial, server, database, edition, version or customer checks
            // is reported under InvalidCustomerData, and the list says which checks failed.
            if (failedValidationReasons.Any())
            {
                return (ValidationResult.InvalidCustomerData, failedValidationReasons);
            }
            return (ValidationResult.Valid, failedValidationReasons);
        }
        /// <summary>
        /// Appends SALT, takes the MD5 of the UTF-8 bytes, formats the 16 bytes as hex pairs
        /// through BitConverter, then replaces SEPARATOR with ENCODING; a stored attribute matches
        /// only if it was produced the same way.
        /// </summary>
        private string ResolveValue(string item)
        {            
            byte[] bytes = Encoding.UTF8.GetBytes(item + SALT);
            byte[] hash = MD5.Create().ComputeHash(bytes);
            return BitConverter.ToString(hash).Replace(SEPARATOR, ENCODING);
        }
        /// <summary>
        /// Finds the edition by hashing each candidate's enum name and comparing it with the stored
        /// edition attribute. Any load or parse failure, a missing attribute or no match gives
        /// Invalid, and only Standard, Professional, Enterprise and Free can be matched.
        /// </summary>
        private Edition ResolveEdition()
        {
            try
            {
                License license = Portable.Licensing.License.Load(_licenceValue);
                string value = license.AdditionalAttributes.Get(StringPool.PooledString19());
                if (value == null)
                {
                    return Edition.Invalid;
                }
                List<Edition> editions = new List<Edition>()
                {
                    Edition.Standard, Edition.Professional, Edition.Enterprise, Edition.Free
                };
                foreach (Edition edition in editions)
                {
                    if (ResolveValue(edition.ToString()).Equals(value))
                    {
                        return edition;
                    }
                }
                return Edition.Invalid;
            }
            catch (Exception)
            {
                return Edition.Invalid;
            }
        }
    }
    public enum ValidationResult
    {
        Valid, LicencedToPreviousVersion, LicenceToFutureVersion, DataValidationFailure, InvalidLicence, BlockedSerialNo, 
        InvalidCustomerData, Expired, Unregistered, InvalidEdition, InvalidServer, InvalidDatabaseName, InvalidEmail, InvalidUsername, 
        InvalidCompanyName, InvalidSerialNo
    }
    public enum Edition
    {
        Invalid, Unregistered, Standard, Professional, Enterprise, Free
    }
}
