using System;
using NorteNix.Portable.WebClient.Encryption;
using NorteNix.Portable.WebClient.Encryption.Helpers;

namespace NorteNix.Portable.WebClient.Rest.Encryption
{
    /// <summary>
    /// A request whose payload is encrypted with the session's key.
    /// </summary>
    public class SecureRequest
    {
        public string Id { get; set; }

        public string ClientVersionNo { get; set; }

        public SecurePayload Payload { get; set; }

        public SecureRequest(string passKey, object payload, string iv)
        {
            Payload = new SecurePayload { Timestamp = DateTime.UtcNow, Data = PayloadManager.EncryptPayload(payload, passKey, iv) };
        }

        /// <summary>
        /// The request that opens a session: the key is derived from the timestamp, which the
        /// server needs to derive it too.
        /// </summary>
        public SecureRequest(string initKey, string clientVersionNo, DateTime timestamp, string iv)
        {
            ClientVersionNo = clientVersionNo;
            Payload = new SecurePayload { Timestamp = timestamp, Data = PayloadManager.EncryptPayload(EmptyPayload.Empty, initKey, iv) };
        }
    }
}
