/*
 * gRPC implementation of the serial-number operations. It follows the same sequence as the licence
 * service: ensure a session, send an encrypted SecureRequest through the generated serial contract
 * client, and check Success. Claim and validate decrypt the response payload with the session
 * token. RequestFreeSerialAsync only throws on failure.
 */
using Velribex.Licensing.Api.Core.Requests;
using Velribex.Licensing.Api.Core.Responses;
using Velribex.Licensing.Api.Rpc;
using NorteNix.Portable.WebClient.Grpc.Encryption;
using LicenceServer;


namespace Velribex.Licensing.Api.Client.Services.Rpc
{
    internal class SerialNumberServiceRpc : RpcServiceClientBase<SerialNoServiceContract.SerialNoServiceContractClient>, ISerialNumberService
    {
        internal SerialNumberServiceRpc(LicenceApiClient client) : base(client)
        {
        }

        public async Task<SerialNoClaimResponse?> ClaimAsync(SerialNoClaim claim)
        {
            await this.GetSessionAsync();

            SecureResponse result = await this.Client.ClaimAsync(BuildSecureRequest(claim));
            
            if (result.Success)
                return result.Payload.Extract<SerialNoClaimResponse>(this.PassKey, IVConstants.IVKey);

            throw new Exception(result.Message);
        }

        public async Task RequestFreeSerialAsync(SerialNoClaim claim)
        {
            await this.GetSessionAsync();

            // Response data is discarded; only Success is checked.
            SecureResponse result = await this.Client.RequestFreeSerialAsync(BuildSecureRequest(claim));
            
            if (!result.Success)
                throw new Exception(result.Message);
        }

        public async Task<SerialNoValidationResponse?> ValidateAsync(SerialNoValidation request)
        {
            await this.GetSessionAsync();
            SecureResponse result = await this.Client.ValidateAsync(BuildSecureRequest(request));

            if (result.Success)
                return result.Payload.Extract<SerialNoValidationResponse>(this.PassKey, IVConstants.IVKey);

            throw new Exception(result.Message);
        }
    }
}
