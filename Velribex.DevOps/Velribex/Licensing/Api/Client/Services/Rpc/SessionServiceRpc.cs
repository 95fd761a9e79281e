/*
 * Creates a session over gRPC. It derives a key from the current UTC time, encrypts an empty
 * payload with it and calls CreateSession. The reply is decrypted with that same key, and the
 * resulting Session is stored on the shared client.
 */
using Velribex.Licensing.Api.Core.Responses;
using Velribex.Licensing.Api.Rpc;
using NorteNix.Portable.WebClient.Encryption;
using NorteNix.Portable.WebClient.Encryption.Helpers;
using NORLEVEL.Common.Encryption;
using NorteNix.Portable.WebClient.Grpc.Encryption;
using LicenceServer;



namespace Velribex.Licensing.Api.Client.Services.Rpc
{
    internal class SessionServiceRpc : RpcServiceClientBase<SessionContract.SessionContractClient>, ISessionService
    {
        internal SessionServiceRpc(LicenceApiClient client) : base(client)
        {
        }

        public async Task GenerateSessionTokenAsync()
        {
            var timestamp = DateTime.Now.ToUniversalTime();

            string keyPass = CryptoHelper.GenerateKey(timestamp);

            // The parameterless builder is used because no session id or token exists yet.
            SecureRequest request = BuildSecureRequest();
            // The request carries only an empty payload encrypted with the time-derived key.
            string data = PayloadManager.EncryptPayload(EmptyPayload.Empty, keyPass, IVConstants.IVKey);
            request.Payload.Data = data;
            
            SecureResponse result = await this.Client.CreateSessionAsync(request);

            if (!result.Success)
                throw new Exception(result.Message);

            Session? session = result.Extract<Session>(keyPass, IVConstants.IVKey);
            
            // Storing the session on AppClient makes HasSession true for later calls on every
            // service bound to that client.
            AppClient.SessionToken = session;
        }

        
    }
}
