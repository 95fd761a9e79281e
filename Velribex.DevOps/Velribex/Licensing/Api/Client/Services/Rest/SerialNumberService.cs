/*
 * REST implementation of the serial-number operations. Every method follows the same order: obtain
 * a session if none is valid, post a SecureRequest built from the session token to a Serials
 * action named in SharedConstants, then check Success. Claim and validate decrypt the payload into
 * their response types with the session token and initialisation vector. RequestFreeSerialAsync
 * only checks for success. An unsuccessful response always throws with the server's message.
 */
using Velribex.Licensing.Api.Core.Requests;
using Velribex.Licensing.Api.Core.Responses;
using SytaVel.Shared;
using NorteNix.Portable.WebClient.Rest.Encryption;
using LicenceServer;


namespace Velribex.Licensing.Api.Client.Services.Rest
{
    internal class SerialNumberService : VelribexServiceClientBase, ISerialNumberService
    {
        /// <summary>
        /// Controller name handed to the REST base class for the serial actions.
        /// </summary>
        protected override string ControllerName => "Serials";

        internal SerialNumberService(LicenceApiClient client) : base(client) { }

        public async Task<SerialNoClaimResponse?> ClaimAsync(SerialNoClaim claim)
        {
            // Ensures SessionToken is set, since BuildSecureRequest dereferences it for the pass
            // key and id.
            await GetSessionAsync();

            SecureResponse result = await this.ExecutePostRequestAsync<SecureResponse>(SharedConstants.SerialServiceActions.Claim, () => BuildSecureRequest(claim));

            if (result.Success)
                return result.Payload.Extract<SerialNoClaimResponse>(this.PassKey, IVConstants.IVKey);

            throw new Exception(result.Message);
        }

        public async Task<SerialNoValidationResponse?> ValidateAsync(SerialNoValidation request)
        {
            await GetSessionAsync();

            SecureResponse result = await this.ExecutePostRequestAsync<SecureResponse>(SharedConstants.SerialServiceActions.Validate, ()=>BuildSecureRequest(request));

            if (result.Success)
                return result.Payload.Extract<SerialNoValidationResponse>(this.PassKey, IVConstants.IVKey);

            throw new Exception(result.Message);
        }

        public async Task RequestFreeSerialAsync(SerialNoClaim claim)
        {
            await GetSessionAsync();

            // Any payload in the response is ignored; the call succeeds or throws.
            SecureResponse result = await this.ExecutePostRequestAsync<SecureResponse>(SharedConstants.SerialServiceActions.RequestFreeSerial, () => BuildSecureRequest(claim));

            if (!result.Success)
                throw new Exception(result.Message);
        }
    }
}
