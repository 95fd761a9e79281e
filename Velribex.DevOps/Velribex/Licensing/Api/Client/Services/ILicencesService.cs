/*
 * Licence operations offered by both transports: claim and validate return decrypted response
 * objects, while de-registration returns only the LicenceOperationResult taken from the response.
 */
using Velribex.Licensing.Api.Core.Enums;
using Velribex.Licensing.Api.Core.Requests;
using Velribex.Licensing.Api.Core.Responses;

namespace Velribex.Licensing.Api.Client.Services
{
    public interface ILicencesService
    {
        Task<LicenceClaimResponse?> ClaimAsync(LicenceClaim claim);
        Task<LicenceValidationResponse?> ValidateAsync(LicenceValidation request);
        Task<LicenceOperationResult> DeRegisterAsync(LicenceDeRegistration request);
    }
}
