/*
 * Creates a session over REST before any session exists. A key derived from the current UTC time
 * encrypts the request and decrypts the reply. The resulting Session is stored on the shared
 * LicenceApiClient, where HasSession and the request builders read it.
 */
using Velribex.Licensing.Api.Core.Responses;
using SytaVel.Shared;
using NorteNix.Portable.WebClient.Encryption.Helpers;
using NorteNix.Portable.WebClient.Rest.Encryption;
using LicenceServer;
using NORLEVEL.Common.Encryption;

namespace Velribex.Licensing.Api.Client.Services.Rest
{
    internal sealed class SessionService : VelribexServiceClientBase, ISessionService
    {
        protected override string ControllerName => "Session";

        internal SessionService(LicenceApiClient client) : base(client) { }

        public async Task GenerateSessionTokenAsync()
        {
            // The same UTC timestamp feeds both the key derivation and the request, so they stay
            // paired.
            var timestamp = DateTime.Now.ToUniversalTime();

            string initKey = CryptoHelper.GenerateKey(timestamp);

            // Uses the SecureRequest constructor directly rather than BuildSecureRequest, which
            // would dereference the still-missing session token; with HasSession false the base
            // headers also omit Session.
            var result = await this.ExecutePostRequestAsync<SecureResponse>(SharedConstants.SessionServiceActions.Create, () => new SecureRequest(initKey, ClientVersionNo, timestamp, IVConstants.IVKey));
            if (!result.Success)
                throw new Exception(result.Message);

            // The reply is decrypted with the time-derived key, not a session token.
            var session = result.Payload.Extract<Session>(initKey, IVConstants.IVKey);
            
            ((LicenceApiClient)WebClient).SessionToken = session;
        }
       
    }
}
