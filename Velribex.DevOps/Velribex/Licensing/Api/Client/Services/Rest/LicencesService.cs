/*
 * REST implementation of the licence operations. Each method first ensures that the shared client
 * holds a valid session. It then posts an encrypted request to an action under the Licence
 * controller. The response payload is decrypted with the session token and the shared
 * initialisation vector. A response whose Success is false is turned into an exception carrying
 * the server's message.
 */
using Velribex.Licensing.Api.Core.Enums;
using Velribex.Licensing.Api.Core.Requests;
using Velribex.Licensing.Api.Core.Responses;
using NorteNix.Portable.WebClient.Rest.Encryption;
using LicenceServer;

namespace Velribex.Licensing.Api.Client.Services.Rest
{
    internal class LicencesService : VelribexServiceClientBase, ILicencesService
    {
        /// <summary>
        /// Controller name handed to the REST base class for these actions.
        /// </summary>
        protected override string ControllerName => "Licence";

        internal LicencesService(LicenceApiClient client) : base(client) { }

        public async Task<LicenceClaimResponse?> ClaimAsync(LicenceClaim claim)
        {
            // Must run before BuildSecureRequest, which reads SessionToken.Token and Id without a
            // null check.
            await GetSessionAsync();

            // Action names are literals equal to the SharedConstants.LicenceServiceActions values.
            SecureResponse? result = await this.ExecutePostRequestAsync<SecureResponse>("Claim", () => BuildSecureRequest(claim));

            if (result.Success)
                return result.Payload.Extract<LicenceClaimResponse>(this.PassKey, IVConstants.IVKey);

            // A failed call throws a plain Exception with the server message instead of returning
            // null.
            throw new Exception(result.Message);
        }

        public async Task<LicenceValidationResponse?> ValidateAsync(LicenceValidation request)
        {
            await GetSessionAsync();

            SecureResponse result = await this.ExecutePostRequestAsync<SecureResponse>("Validate", () => BuildSecureRequest(request));

            if (result.Success)
                return result.Payload.Extract<LicenceValidationResponse>(this.PassKey, IVConstants.IVKey);

            throw new Exception(result.Message);
        }

        public async Task<LicenceOperationResult> DeRegisterAsync(LicenceDeRegistration request)
        {
            await GetSessionAsync();

            SecureResponse result = await this.ExecutePostRequestAsync<SecureResponse>("DeRegister", () => BuildSecureRequest(request));

            if (result.Success)
                return result.Payload.Extract<LicenceDeregisterResponse>(this.PassKey, IVConstants.IVKey).Result;

            throw new Exception(result.Message);
        }
    }
}
