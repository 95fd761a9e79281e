/*
 * Lets a gRPC SecureResponse be decrypted in one call, and fails with a "No data" exception when
 * it carries no payload.
 */
using System;
using NorteNix.Portable.WebClient.Encryption;
using NorteNix.Portable.WebClient.Grpc.Encryption;

namespace Velribex.Licensing.Api.Rpc
{
    public static class SecureResponseExtensions
    {
        public static  T? Extract<T>(this SecureResponse response, string passKey, string initKey)
        {
            if(response.Payload is null)
                throw new Exception("No data");

            return response.Payload.Extract<T>(passKey, initKey);

        }
    }
}
