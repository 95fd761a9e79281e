/*
 * A new provider is built from the iv on each call. Decrypting needs the same passKey and iv that
 * were used to encrypt, and T must fit the JSON that was serialized.
 */
using NORLEVEL.Common.Encryption;
using Newtonsoft.Json;

namespace NorteNix.Portable.WebClient.Encryption.Helpers
{
    /// <summary>
    /// Turns payload objects into AES-encrypted JSON and back.
    /// </summary>
    public static class PayloadManager
    {
        public static string EncryptPayload(object payload, string passKey, string iv)
        {
            return EncryptionProviderFactory.BuildAes(iv).EncryptString(JsonConvert.SerializeObject(payload), passKey);
        }

        public static T DecryptPayload<T>(string data, string? passKey, string iv)
        {
            return JsonConvert.DeserializeObject<T>(EncryptionProviderFactory.BuildAes(iv).DecryptString(data, passKey));
        }
    }
}
