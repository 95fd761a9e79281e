using System;
using NorteNix.Portable.WebClient.Encryption.Helpers;

namespace NorteNix.Portable.WebClient.Rest.Encryption
{
    /// <summary>
    /// Encrypted JSON of a request's or response's object, with the time it was made.
    /// </summary>
    public class SecurePayload
    {
        public DateTime Timestamp { get; set; }

        public string Data { get; set; }

        public T Extract<T>(string passKey, string iv)
        {
            return PayloadManager.DecryptPayload<T>(Data, passKey, iv);
        }
    }
}
