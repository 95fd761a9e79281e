/*
 * Exposes string and byte encryption over two abstract byte-level steps that subclasses supply.
 * String methods encode UTF-8 text and wrap ciphertext in Base64, so EncryptString output is what
 * DecryptString accepts.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace NORLEVEL.Common.Encryption;

public abstract class EncryptionProviderBase : IEncryptionProvider
{
    protected string _initVector;

    protected abstract byte[] Encrypt(string passPhrase, byte[] data);
    protected abstract (byte[], int) Decrypt(string passPhrase, byte[] data);

    protected int _keysize = 256;

    internal EncryptionProviderBase(string initVector, int keySize = 256)
    {
        _initVector = initVector;
        // Overrides the field default; subclasses read both values when building their transforms.
        _keysize = keySize;
    }

    public byte[] DecryptBytes(byte[] data, string passPhrase)
    {
        return Decrypt(passPhrase, data).Item1;
    }

    public string DecryptString(string cipherText, string passPhrase)
    {
        byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
        var (plainTextBytes, count) = Decrypt(passPhrase, cipherTextBytes);
        // Only the first count bytes are decoded, letting a provider return a buffer longer than
        // its plaintext.
        return Encoding.UTF8.GetString(plainTextBytes, 0, count);
    }

    public byte[] EncryptBytes(byte[] data, string passPhrase)
    {
        return Encrypt(passPhrase, data);
    }

    public string EncryptString(string plainText, string passPhrase)
    {
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        return Convert.ToBase64String(Encrypt(passPhrase, plainTextBytes));
    }
}
