/*
 * Extensions on the gRPC SecurePayload message: one checks its age and one decrypts its Data field
 * into a typed object.
 */
using System;
using NorteNix.Portable.WebClient.Encryption;
using NorteNix.Portable.WebClient.Encryption.Helpers;
using NorteNix.Portable.WebClient.Grpc.Encryption;

namespace Velribex.Licensing.Api.Rpc
{
    public static class SecurePayLoadRpcExtensions
    {
        public static bool Validate(this SecurePayload payload, TimeSpan timeSpan)
        {
            var creationTime = payload.Timestamp.ToDateTime();

            // Compares the payload's age against timeSpan: an age of 30 seconds against one minute
            // gives true, while 90 seconds gives false.
            return DateTime.Now - creationTime < timeSpan;
        }

        public static T? Extract<T>(this SecurePayload payload, string? passKey, string initVector)
        {
            // The Data string is decrypted with the given key and vector into T.
            return PayloadManager.DecryptPayload<T>(payload.Data, passKey, initVector);
        }
    }
}
