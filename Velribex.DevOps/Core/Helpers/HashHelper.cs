using System.Security.Cryptography;
using System.Text;

namespace Velribex.DevOps.Core.Helpers
{
    public class HashHelper
    {
        /// <summary>
        /// Returns 32 uppercase hex characters. Input goes through ASCII, so any non-ASCII
        /// character becomes '?' before hashing.
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            var sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// A salted PBKDF2 (SHA-256) hash for a password, as "salt:hash" in Base64.
        /// </summary>
        public static string CalculatePasswordHash(string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(DerivePasswordHash(password, salt));
        }

        /// <summary>
        /// Checks a password against a CalculatePasswordHash value, or against the unsalted MD5
        /// hash that earlier versions stored.
        /// </summary>
        public static bool VerifyPasswordHash(string password, string storedHash)
        {
            var parts = storedHash?.Split(':');
            if (parts == null || parts.Length != 2)
                return string.Equals(storedHash, CalculateMD5Hash(password));

            byte[] hash = DerivePasswordHash(password, Convert.FromBase64String(parts[0]));
            return CryptographicOperations.FixedTimeEquals(hash, Convert.FromBase64String(parts[1]));
        }

        private static byte[] DerivePasswordHash(string password, byte[] salt) =>
            Rfc2898DeriveBytes.Pbkdf2(password, salt, 100000, HashAlgorithmName.SHA256, 32);
    }
}
