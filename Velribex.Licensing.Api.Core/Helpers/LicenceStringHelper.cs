/*
 * Encrypts licence text with 256-bit AES keyed by the serial number and writes the ciphertext as
 * dash-separated hex, and reverses that process to recover the licence text. Decryption is done by
 * passing the same serial number that was used to encrypt.
 */
using System.Text;
using NORLEVEL.Common.Encryption;
using static LicenceServer.IVConstants;

namespace Velribex.Licensing.Api.Core.Helpers
{
    public class LicenceStringHelper
    {
        /// <summary>
        /// Encrypts the licence.
        /// </summary>
        /// <param name="licence"></param>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        public static string EncryptLicence(string licence, string serialNo)
        {
            byte[] licenceData = Encoding.UTF8.GetBytes(licence);

            var encryptionProvider = EncryptionProviderFactory.BuildAes(IVKey, 256);

            // BitConverter.ToString writes each byte as two uppercase hex digits joined by dashes,
            // e.g. bytes 0x1A and 0x2B become "1A-2B"; DecryptLicence expects exactly this form.
            return BitConverter.ToString(encryptionProvider.EncryptBytes(licenceData, serialNo));
        }

        /// <summary>
        /// Decrypts the licence.
        /// </summary>
        /// <param name="encLicence"></param>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Invalid serial number</exception>
        public static string DecryptLicence(string encLicence, string serialNo)
        {
            try
            {
                // Splits on dashes and parses each pair as hex, undoing the BitConverter format; a
                // malformed pair throws, and the catch below replaces that with its own message.
                byte[] licenceData = encLicence.Split('-').Select(x => byte.Parse(x, System.Globalization.NumberStyles.HexNumber)).ToArray();

                var encryptionProvider = EncryptionProviderFactory.BuildAes(IVKey, 256);

                var rawBytes = encryptionProvider.DecryptBytes(licenceData, serialNo);

                var licence = Encoding.UTF8.GetString(rawBytes);

                // Keeps text up to and including the last '>' and drops anything after it; with no
                // '>' at all, LastIndexOf gives -1 and the result is an empty string.
                licence = licence.Substring(0, licence.LastIndexOf(">") + 1);

                return licence;
            }
            catch (Exception)
            {
                // Every failure, from parsing or from decryption, surfaces as this same message,
                // and the original exception is not attached.
                throw new Exception("Invalid serial number");
            }
        }
    }
}
