// Stand-in for Portable.Licensing.Validation (not served by any registry): the validation chain
// that License.Validate() starts. ExpirationDate() is a real check; Signature() always fails,
// because the stand-in holds no way to verify a vendor's signature.
using System;
using System.Collections.Generic;

namespace Portable.Licensing.Validation
{
    public interface IValidationFailure
    {
        string Message { get; }
    }

    public class LicenseExpiredValidationFailure : IValidationFailure
    {
        public string Message => "Licence expired";
    }

    public class InvalidSignatureValidationFailure : IValidationFailure
    {
        public string Message => "Licence signature is not valid";
    }

    public interface IStartValidationChain
    {
        IValidationChain ExpirationDate();
        IValidationChain Signature(string publicKey);
    }

    public interface IValidationChain
    {
        IStartValidationChain And();
        IEnumerable<IValidationFailure> AssertValidLicense();
    }

    internal class ValidationChain : IStartValidationChain, IValidationChain
    {
        private readonly License _license;
        private readonly List<Func<License, IValidationFailure>> _checks = new();

        internal ValidationChain(License license)
        {
            _license = license;
        }

        public IValidationChain ExpirationDate()
        {
            _checks.Add(l => l.Expiration < DateTime.UtcNow ? new LicenseExpiredValidationFailure() : null);
            return this;
        }

        public IValidationChain Signature(string publicKey)
        {
            _checks.Add(l => new InvalidSignatureValidationFailure());
            return this;
        }

        public IStartValidationChain And()
        {
            return this;
        }

        public IEnumerable<IValidationFailure> AssertValidLicense()
        {
            foreach (var check in _checks)
            {
                var failure = check(_license);
                if (failure != null)
                {
                    yield return failure;
                }
            }
        }
    }
}
