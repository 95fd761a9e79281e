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
    }
}
