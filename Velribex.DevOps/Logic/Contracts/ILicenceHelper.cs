/*
 * Contract for this installation's registration: validating it, reading the product edition,
 * claiming a serial number or a free one, claiming a licence, validating a licence file at a path,
 * and unregistering.
 */
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Logic.Models;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// Registration and licence checks of this installation.
/// </summary>
public interface ILicenceHelper : IDisposable
{
    Task<LicenceCheckResult> ValidateRegistrationAsync();
    Task<ProductEdition> GetEditionAsync();
    Task ClaimSerialNumberAsync(string name, string email, string serialNumber, string company, bool sendViaEmail);
    Task ClaimFreeSerialNumberAsync(string name, string email, string serialNumber, string company);
    Task ClaimLicenceAsync();
    Task ValidateLicenceFileAsync(string licenceFilePath);
    Task UnRegisterAsync();
}
