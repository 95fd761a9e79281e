// Stand-in for AppSoftware.LicenceEngine (not served by any registry): the partial-key serial
// verifier. It checks only a key's form: hex digits (dashes ignored) of the length that an 8-digit
// seed, two digits for each key byte and a 4-digit checksum give. A key of another form is
// KeyInvalid; every well-formed key is KeyPhoney, because the key byte algorithm is not part of
// this program, so no serial ever passes.
using System;
using System.Linq;
using AppSoftware.LicenceEngine.Common;

namespace AppSoftware.LicenceEngine.Common
{
    public class KeyByteSet
    {
        public KeyByteSet(int keyByteNo, int keyByteA, int keyByteB, int keyByteC)
        {
        }
    }
}

namespace AppSoftware.LicenceEngine.KeyVerification
{
    public enum PkvKeyVerificationResult
    {
        Valid,
        KeyInvalid,
        KeyPhoney
    }

    public class PkvKeyVerifier
    {
        public PkvKeyVerificationResult VerifyKey(string key, KeyByteSet[] keyByteSetsToVerify, int totalKeyByteSets, string[] blackListedSeeds)
        {
            string hex = (key ?? string.Empty).Replace("-", string.Empty).ToUpperInvariant();
            // Seed (8 hex digits), two digits per key byte, and a 4-digit checksum.
            if (hex.Length != 8 + 2 * totalKeyByteSets + 4 || !hex.All(Uri.IsHexDigit))
            {
                return PkvKeyVerificationResult.KeyInvalid;
            }
            return PkvKeyVerificationResult.KeyPhoney;
        }
    }
}
