using System.Security.Cryptography;

namespace NORLEVEL.Common.Encryption;

public interface IEncryptionProvider
{
    /// <summary>Encrypt the given string using the specified pass phrase.</summary>
    /// <param name="plainText">The text to encrypt.</param>
    /// <param name="passPhrase">A password used to generate a key for encryption.</param>
    string EncryptString(string plainText, string passPhrase);

    /// <summary>
    /// Raw bytes in and out, with no text or Base64 conversion. Decrypt the result with
    /// DecryptBytes and the same pass phrase.
    /// </summary>
    byte[] EncryptBytes(byte[] data, string passPhrase);

    /// <summary>Decrypt the given string using the specified pass phrase.</summary>
    /// <param name="cipherText">The text to decrypt.</param>
    /// <param name="passPhrase">A password used to generate a key for decryption.</param>
    string DecryptString(string cipherText, string passPhrase);

    /// <summary>
    /// This reverses EncryptBytes only when the same pass phrase and provider IV are used.
    /// </summary>
    byte[] DecryptBytes(byte[] data, string passPhrase);
}
