/*
 * Base class for the REST licensing services. It adds fixed identification headers to each
 * request, plus a Session header once a session exists. It wraps payloads into SecureRequest
 * objects keyed by the session token, and it creates a session lazily. Derived services call
 * GetSessionAsync before BuildSecureRequest, because the PassKey and SessionId accessors
 * dereference SessionToken without a null check.
 */
using SytaVel.Shared;
using Velribex.Licensing.Api.Core.Requests;
using Velribex.Licensing.Api.Core.Responses;
using NorteNix.Portable.WebClient.Encryption;
using NorteNix.Portable.WebClient.Encryption.Helpers;
using NorteNix.Portable.WebClient.Rest;
using NorteNix.Portable.WebClient.Rest.Encryption;
using LicenceServer;
using NORLEVEL.Common.Encryption;

namespace Velribex.Licensing.Api.Client.Services.Rest
{
    internal abstract class VelribexServiceClientBase : RestServiceClientBase
    {
        /// <summary>
        /// The web client given to the base constructor is always a LicenceApiClient, so this cast
        /// reaches the shared session.
        /// </summary>
        private LicenceApiClient ApiClient => (LicenceApiClient)WebClient;

        /// <summary>
        /// Session token used as the encryption pass key for requests and their responses.
        /// </summary>
        protected string PassKey => ApiClient.SessionToken.Token;

        private string SessionId => ApiClient.SessionToken.Id.ToString();

        protected override ICollection<KeyValuePair<string, string>> CustomHeaders
        {
            get
            {
                var headers = new List<KeyValuePair<string, string>>
                {
                    new("ClientAccess", SharedConstants.ClientAccess),
                    new("ClientVersion", base.ClientVersionNo),
                    new("AccessVersion", "1.0")
                };

                // The Session header is added only while the session is unexpired, so the
                // session-creation call is sent without it.
                if (ApiClient.HasSession)
                {
                    headers.Add(new KeyValuePair<string, string>("Session", SessionId));
                }

                return headers;
            }
        }

        protected VelribexServiceClientBase(LicenceApiClient client) : base(client)
        {
        }

        public SecureRequest BuildSecureRequest(object payload)
        {
            // The constructor receives the pass key, payload and initialisation vector; the
            // session id and client version are set alongside.
            SecureRequest request = new(PassKey, payload, IVConstants.IVKey)
            {
                Id = SessionId,
                ClientVersionNo = ClientVersionNo,
            };

            return request;
        }

        /// <summary>
        /// Creates a session only when none is valid; the new SessionService shares ApiClient, so
        /// its token lands where this service reads it.
        /// </summary>
        protected async Task GetSessionAsync()
        {
            if (!ApiClient.HasSession)
            {
                using SessionService sessionService = new(this.ApiClient);

                await sessionService.GenerateSessionTokenAsync();
            }
        }
    }
}
