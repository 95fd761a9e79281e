/*
 * Makes a token by encrypting the current local time, as a tick count, under a caller-supplied
 * key, and recovers that time from a token given the same key. Tokens use the same dash-separated
 * hex form as the licence strings.
 */
using System.Text;
using NORLEVEL.Common.Encryption;
using static LicenceServer.IVConstants;

namespace Velribex.Licensing.Api.Core.Helpers
{
    public class TokenHelper
    {
        public static string GenerateToken(string key)
        {
            // DateTime.Now is local time; DecryptToken rebuilds the value from ticks alone, so the
            // kind of the returned DateTime is unspecified.
            var ticks = DateTime.Now.Ticks.ToString();

            byte[] data = Encoding.UTF8.GetBytes(ticks);

            var encryptionProvider = EncryptionProviderFactory.BuildAes(IVKey, 256);

            return BitConverter.ToString(encryptionProvider.EncryptBytes(data, key));
        }

        public static DateTime DecryptToken(string token, string key)
        {
            try
            {
                byte[] data = token.Split('-').Select(x => byte.Parse(x, System.Globalization.NumberStyles.HexNumber)).ToArray();

                var encryptionProvider = EncryptionProviderFactory.BuildAes(IVKey, 256);

                var rawBytes = encryptionProvider.DecryptBytes(data, key);

                return new DateTime(long.Parse(Encoding.UTF8.GetString(rawBytes)));
            }
            catch (Exception)
            {
                // Bad hex, failed decryption and decrypted text that is not a number all end up as
                // this one message.
                throw new Exception("Invalid token");
            }
        }
    }
}
