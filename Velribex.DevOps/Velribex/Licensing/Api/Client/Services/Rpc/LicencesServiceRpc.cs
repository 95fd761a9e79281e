/*
 * gRPC implementation of the licence operations. Each method ensures a session, sends a
 * SecureRequest through the generated licence contract client, and then decrypts the response with
 * the session token and initialisation vector. An unsuccessful response throws with the server
 * message. Session handling, request encryption and client creation all come from
 * RpcServiceClientBase.
 */
using Velribex.Licensing.Api.Core.Enums;
using Velribex.Licensing.Api.Core.Requests;
using Velribex.Licensing.Api.Core.Responses;
using Velribex.Licensing.Api.Rpc;
using NorteNix.Portable.WebClient.Encryption;
using NorteNix.Portable.WebClient.Encryption.Helpers;
using NorteNix.Portable.WebClient.Grpc.Encryption;
using LicenceServer;

namespace Velribex.Licensing.Api.Client.Services.Rpc
{
    internal class LicencesServiceRpc : RpcServiceClientBase<LicenceServiceContract.LicenceServiceContractClient>, ILicencesService
    {

        internal LicencesServiceRpc(LicenceApiClient client) : base(client)
        {
        }

        public async Task<LicenceClaimResponse?> ClaimAsync(LicenceClaim claim)
        {
            // Sets the session that BuildSecureRequest needs for its pass key and id.
            await this.GetSessionAsync();

            // Client creates a new generated gRPC client on a new channel for each read.
            SecureResponse result = await this.Client.ClaimAsync(BuildSecureRequest(claim));

            if (result.Success)
                return result.Extract<LicenceClaimResponse>(this.PassKey, IVConstants.IVKey);

            throw new Exception(result.Message);
        }

        public async Task<LicenceOperationResult> DeRegisterAsync(LicenceDeRegistration request)
        {
            await this.GetSessionAsync();

            SecureResponse result = await this.Client.DeRegisterAsync(BuildSecureRequest(request));

            if (result.Success)
                return result.Extract<LicenceDeregisterResponse>(this.PassKey, IVConstants.IVKey).Result;

            throw new Exception(result.Message);
        }

        public async Task<LicenceValidationResponse?> ValidateAsync(LicenceValidation request)
        {
            await this.GetSessionAsync();

            SecureResponse result = await this.Client.ValidateAsync(BuildSecureRequest(request));

            if (result.Success)
                return result.Extract<LicenceValidationResponse>(this.PassKey, IVConstants.IVKey);

            throw new Exception(result.Message);
        }
    }
}
