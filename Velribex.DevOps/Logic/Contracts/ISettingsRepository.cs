/*
 * Contract for the settings row: reading or saving it whole, version and registration checks, and
 * the administrator's credentials (setting them, checking a username and password, changing the
 * password or e-mail). It also stores registration details from a serial number, stores the
 * licence with its expiry and type, and clears the registration.
 */
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The single settings row: administrator, SMTP, logging and registration.
/// </summary>
public interface ISettingsRepository : IDisposable
{
    Task<Settings> FindAsync();
    Task CheckVersionAsync();
    Task<bool> CheckRegistrationAsync();
    Task<bool> HasAdminPasswordAsync();
    Task SetAdminCredentialsAsync(string username, string emailAddress, string password);
    Task<bool> ValidateCredentialsAsync(string username, string password);
    Task SetPasswordAsync(string password);
    Task UpdateAdminEmailAddressAsync(string adminEmailAddress);
    Task UpdateRegistrationDetailsAsync(string serialNo, string licenceeName, string licenceeCompany, string licenceeEmailAddress, string edition, string serialToken, bool isSubscription);
    Task UpdateLicenceAsync(string licence, DateTime expiry, LicenceType licenceType, string licenceToken);
    Task UnRegisterAsync();
    Task AddOrUpdateAsync(Settings settings);
}
