/*
 * Serial-number operations shared by the REST and gRPC clients; RequestFreeSerialAsync returns no
 * data, and both implementations signal failure only by throwing.
 */
using Velribex.Licensing.Api.Core.Requests;
using Velribex.Licensing.Api.Core.Responses;
using System.Threading.Tasks;

namespace Velribex.Licensing.Api.Client.Services
{
    public interface ISerialNumberService
    {
        Task<SerialNoClaimResponse?> ClaimAsync(SerialNoClaim claim);
        Task RequestFreeSerialAsync(SerialNoClaim claim);
        Task<SerialNoValidationResponse?> ValidateAsync(SerialNoValidation request);
    }
}
