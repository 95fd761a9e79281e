/*
 * Encrypts and decrypts bytes with AES in CBC mode for the base provider. Each call derives the
 * key from the pass phrase and uses the stored init-vector string as the IV, so both sides need
 * the same pair.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NORLEVEL.Common.Encryption;

public class AesEncryptionProvider : EncryptionProviderBase
{
    /// <summary>
    /// The string must encode to 16 UTF-8 bytes, the AES block size.
    /// </summary>
    private byte[] InitVectorBytes => Encoding.UTF8.GetBytes(_initVector);

    private SymmetricAlgorithm EncryptionAlgorithm => new AesManaged() { Mode = CipherMode.CBC };

    internal AesEncryptionProvider(string initVector, int keysize = 256)
        : base(initVector, keysize)
    { }

    private byte[] GetPasswordBytes(string passPhrase)
    {
        // Derivation is deterministic for a given pass phrase, and with the default 256-bit size
        // it yields 32 key bytes.
        return new PasswordDeriveBytes(passPhrase, null).GetBytes(_keysize / 8);
    }

    private ICryptoTransform CreateEncryptor(string passPhrase)
    {
        byte[] passBytes = GetPasswordBytes(passPhrase);

        return EncryptionAlgorithm.CreateEncryptor(passBytes, InitVectorBytes);
    }

    private ICryptoTransform CreateDecryptor(string passPhrase)
    {
        byte[] passBytes = GetPasswordBytes(passPhrase);

        return EncryptionAlgorithm.CreateDecryptor(passBytes, InitVectorBytes);
    }

    protected override byte[] Encrypt(string passPhrase, byte[] data)
    {
        var encryptor = CreateEncryptor(passPhrase);

        MemoryStream msEncrypt = new();
        CryptoStream csEncrypt = new(msEncrypt, encryptor, CryptoStreamMode.Write);

        //Write all data to the crypto stream and flush it.
        csEncrypt.Write(data, 0, data.Length);
        // Writes the padded last block; without it ToArray would miss the final bytes.
        csEncrypt.FlushFinalBlock();

        byte[] encryptedMsg = msEncrypt.ToArray();
        msEncrypt.Close();
        csEncrypt.Close();

        return encryptedMsg;
    }

    protected override (byte[], int) Decrypt(string passPhrase, byte[] data)
    {
        var decryptor = CreateDecryptor(passPhrase);

        MemoryStream msDecrypt = new(data);
        CryptoStream csDecrypt = new(msDecrypt, decryptor, CryptoStreamMode.Read);
        BinaryReader sr = new(csDecrypt);

        // Padding makes ciphertext longer than plaintext, so asking for data.Length bytes reads
        // all of it; a 5-byte message encrypts to 16 bytes and ReadBytes returns 5.
        byte[] plaintext = sr.ReadBytes(data.Length);
        sr.Close();
        msDecrypt.Close();
        csDecrypt.Close();

        return (plaintext, plaintext.Length);
    }
}
