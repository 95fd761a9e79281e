// Stand-in for AppSoftware.LicenceEngine (not served by any registry): the partial-key serial
// verifier. It checks a key's form (hex groups, with the seed and a checksum), and then refuses
// every well-formed key as phoney, because the key byte algorithm is not part of this program.
using System;
using System.Linq;
using AppSoftware.LicenceEngine.Common;

namespace AppSoftware.LicenceEngine.Common
{
    public class KeyByteSet
    {
        public int KeyByteNo { get; }
        public int KeyByteA { get; }
        public int KeyByteB { get; }
        public int KeyByteC { get; }

        public KeyByteSet(int keyByteNo, int keyByteA, int keyByteB, int keyByteC)
        {
            KeyByteNo = keyByteNo;
            KeyByteA = keyByteA;
            KeyByteB = keyByteB;
            KeyByteC = keyByteC;
        }
    }
}

namespace AppSoftware.LicenceEngine.KeyVerification
{
    public enum PkvKeyVerificationResult
    {
        Valid,
        KeyInvalid,
        KeyBlackListed,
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
            if (blackListedSeeds != null && blackListedSeeds.Contains(hex.Substring(0, 8), StringComparer.OrdinalIgnoreCase))
            {
                return PkvKeyVerificationResult.KeyBlackListed;
            }
            return PkvKeyVerificationResult.KeyPhoney;
        }
    }
}
