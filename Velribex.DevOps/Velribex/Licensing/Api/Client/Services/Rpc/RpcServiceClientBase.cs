/*
 * Shared base for the gRPC licensing services, typed by the generated client T. It reads the
 * session from the LicenceApiClient, encrypts payloads into SecureRequest messages and creates a
 * session when needed. It also builds T on a gRPC-Web channel pointed at the client's BaseUrl.
 * Derived services call GetSessionAsync before BuildSecureRequest(object) so the pass key and id
 * are present.
 */
using Velribex.Licensing.Api.Rpc;
using NorteNix.Portable.WebClient.Encryption.Helpers;
using NorteNix.Portable.WebClient.Grpc.Encryption;
using Grpc.Core;
using Grpc.Net.Client;
using Grpc.Net.Client.Web;
using System;
using LicenceServer;
using NORLEVEL.Common.Encryption;


namespace Velribex.Licensing.Api.Client.Services.Rpc
{
    internal abstract class RpcServiceClientBase<T> : IDisposable where T:ClientBase
    {
        private LicenceApiClient _client;

        protected LicenceApiClient AppClient => _client;

        /// <summary>
        /// Each read creates a new gRPC-Web channel over a new HttpClientHandler on the client's
        /// BaseUrl.
        /// </summary>
        private GrpcChannel RPCChannel =>
            GrpcChannel.ForAddress(this._client.BaseUrl, new GrpcChannelOptions
            {
                HttpHandler = new GrpcWebHandler(new HttpClientHandler())
            });

        /// <summary>
        /// Null-conditional access: without a session this is null rather than throwing.
        /// </summary>
        protected string PassKey => _client.SessionToken?.Token;

        private string SessionId => _client.SessionToken?.Id.ToString();

        /// <summary>
        /// Builds T through its constructor taking a channel, so every read yields a new client and
        /// channel.
        /// </summary>
        protected T Client => (T)Activator.CreateInstance(typeof(T), this.RPCChannel);

        protected internal string ClientVersionNo => _client.ClientVersionNo;

        protected RpcServiceClientBase(LicenceApiClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Sets only the client version; used directly for session creation, when no id or token
        /// exists yet.
        /// </summary>
        protected SecureRequest BuildSecureRequest()
        {
            return new SecureRequest
            {
                ClientVersionNo = ClientVersionNo
            };
        }

        protected SecureRequest BuildSecureRequest(object payload)
        {
            SecureRequest request = BuildSecureRequest();
            request.Id = SessionId;
            // Encrypts with the session token; without a prior GetSessionAsync, PassKey is null
            // here.
            string data = PayloadManager.EncryptPayload(payload,  PassKey, IVConstants.IVKey);
            request.Payload.Data = data;

            return request;
        }

        /// <summary>
        /// Creates a session only when none is valid, storing it on the shared client that PassKey
        /// and SessionId read.
        /// </summary>
        protected async Task GetSessionAsync()
        {
            if (!_client.HasSession)
            {
                using SessionServiceRpc sessionService = new(_client);

                await sessionService.GenerateSessionTokenAsync();
            }
        }

        public void Dispose()
        {
            
        }
    }
}
