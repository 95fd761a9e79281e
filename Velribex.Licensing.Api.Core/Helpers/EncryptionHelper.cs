using NORLEVEL.Common.Encryption;

namespace Velribex.Licensing.Api.Core.Helpers
{
    /// <summary>
    /// Wraps the library AES provider with the shared IVConstants IV. Data encrypted here decrypts
    /// only with the same pass phrase.
    /// </summary>
    public static class EncryptionHelper
    {
        /// <summary>
        /// get the AES encryption provider
        /// </summary>
        private static IEncryptionProvider EncryptionProvider
        {
            // A new provider is built on every access, so no provider state is kept between calls.
            get { return EncryptionProviderFactory.BuildAes(LicenceServer.IVConstants.IVKey, 256); }
        }

        /// <summary>
        /// Encrypts the specified string.
        /// </summary>
        /// <param name="plainText">The plain text.</param>
        /// <param name="passPhrase">The pass phrase.</param>
        /// <returns></returns>
        public static string EncryptString(string plainText, string passPhrase)
        {
            return EncryptionProvider.EncryptString(plainText, passPhrase);
        }

        /// <summary>
        /// Encrypts byte array
        /// </summary>
        /// <param name="data"></param>
        /// <param name="passPhrase"></param>
        /// <returns></returns>
        public static byte[] EncryptBytes(byte[] data, string passPhrase)
        {
            return EncryptionProvider.EncryptBytes(data, passPhrase);
        }

        /// <summary>
        /// Decrypt cypher text
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="passPhrase"></param>
        /// <returns></returns>
        public static string DecryptString(string cipherText, string passPhrase)
        {
            return EncryptionProvider.DecryptString(cipherText, passPhrase);
        }

        /// <summary>
        /// Decrypts byte array
        /// </summary>
        /// <param name="data"></param>
        /// <param name="passPhrase"></param>
        /// <returns></returns>
        public static byte[] DecryptBytes(byte[] data, string passPhrase)
        {
            return EncryptionProvider.DecryptBytes(data, passPhrase);
        }
    }
}
