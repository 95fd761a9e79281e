using AppSoftware.LicenceEngine.Common;
using AppSoftware.LicenceEngine.KeyVerification;

namespace Velribex.Common.KeyValidator
{
    /// <summary>
    /// Abstract class to validate keys.
    /// Derive from this class and implement product specific properties.
    /// </summary>
    public abstract class KeyValidator
    {
        /// <summary>
        /// Gets the Key.  
        /// Override this in derived class, and insert code from PsRegistrationLibraryGenerator project
        /// when the product is first registered.
        /// </summary>
        public abstract KeyByteSet[] KeySet { get; }
        /// <summary>
        /// Gets the product name.
        /// </summary>
        public abstract string ProductName { get; }
        /// <summary>
        /// Validates the licence key.
        /// </summary>
        public PkvKeyVerificationResult Validate(string licenceKey)
        {
            PkvKeyVerifier pkvKeyVerifier = new PkvKeyVerifier();
            // A null key stays null and is passed on rather than throwing here, and surrounding
            // spaces from a pasted key are removed first. KeySet is read from the derived class on
            // every call, so each product checks against its own byte sets.
            PkvKeyVerificationResult ver = pkvKeyVerifier.VerifyKey(licenceKey?.Trim(), this.KeySet, 8, null);
            return ver;
        }
    }
}
