/*
 * Produces upper-case hex MD5 digests of text and a key string hashed from a timestamp's date.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NORLEVEL.Common.Encryption;

public class CryptoHelper
{
    public static string GenerateHash(string input)
    {
        var md5 = MD5.Create();
        byte[] inputBytes = Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        // Convert the byte array to hexadecimal string
        StringBuilder sb = new();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }

    public static string GenerateKey(DateTime timestamp)
    {
        decimal value = 0M;
        // Only the date fields count, so timestamps on the same day give the same key; decimal
        // ToString follows the current culture.
        value = timestamp.Day + timestamp.Month + timestamp.Year;
        value *= 1961.34M;
        return GenerateHash(value.ToString());
    }
}
