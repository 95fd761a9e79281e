using System;
using System.Security.Cryptography;

namespace NORLEVEL.Common.Encryption;

public static class TokenHelper
{
    /// <summary>
    /// Generates a random UUID-based token. UUID tokens are essentially unique and services like Google Analytics are now using UUIDs to track unique visitors.
    /// </summary>
    /// <returns>Token is string type</returns>
    public static string GenerateToken()
    {
        // The default "D" format gives 36 lowercase characters: hex groups of 8-4-4-4-12 with
        // hyphens.
        return Guid.NewGuid().ToString();
    }
}
