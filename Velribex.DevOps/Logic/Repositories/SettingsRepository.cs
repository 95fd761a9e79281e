/*
 * Reads and writes the first row of DataContext.Settings, which holds version, licence,
 * registration and admin credential data. Most writers throw when the row is missing, while
 * SetAdminCredentialsAsync and UpdateVersionNumberAsync create it from Settings.Default.
 * Registration takes two steps: UpdateRegistrationDetailsAsync stores the serial details with
 * Registered false, then UpdateLicenceAsync encrypts the licence and sets Registered true.
 * CheckRegistration tests the result of those steps. CheckVersion compares the stored version with
 * RainyDayVariables.Version.
 */
using Velribex.DevOps.Core.Helpers;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using Velribex.Licensing.Api.Core.Helpers;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Logic.Repositories;

class SettingsRepository : RepositoryBase, ISettingsRepository
{
    public SettingsRepository(IDataContextFactory datacontext) : base(datacontext)
    {
    }

    public async Task<Settings> FindAsync()
    {
        return await DataContext.Settings.FirstOrDefaultAsync();
    }

    public async Task<Version> GetSystemVersionAsync()
    {
        // AsNoTracking leaves the row untracked by the context. A null row or a blank VersionNo
        // gives null, and a malformed VersionNo makes Version.Parse throw.
        var setting = await DataContext.Settings.AsNoTracking().FirstOrDefaultAsync();

        if (setting == null) return null;

        if (string.IsNullOrWhiteSpace(setting.VersionNo)) return null;

        return Version.Parse(setting.VersionNo);
    }

    /// <summary>
    /// Synchronous twin of GetSystemVersionAsync, with the same null and parse rules.
    /// </summary>
    public Version GetSystemVersion()
    {
        var setting = DataContext.Settings.AsNoTracking().FirstOrDefault();

        if (setting == null) return null;

        if (string.IsNullOrWhiteSpace(setting.VersionNo)) return null;

        return Version.Parse(setting.VersionNo);
    }

    public void CheckVersion()
    {
        var current = GetSystemVersion();

        if (current == null || (!current.Equals(RainyDayVariables.Version) && current < RainyDayVariables.Version))
        {
            if (current > new Version(0, 9, 9999,999))
            {
                throw new Exception("Your version of the console is out of date and needs to be updated");
            }
        }
    }

    public async Task CheckVersionAsync()
    {
        var current = await GetSystemVersionAsync();

        // Same rule as CheckVersion, applied to the async read.
        if (current == null || (!current.Equals(RainyDayVariables.Version) && current < RainyDayVariables.Version))
        {
            if (current > new Version(0, 9, 9999, 999))
            {
                throw new Exception("Your version of the console is out of date and needs to be updated");
            }
        }
    }

    public async Task UpdateRegistrationDetailsAsync(string serialNo, string licenceeName, string licenceeCompany, string licenceeEmailAddress,string edition, string serialToken, bool isSubscription)
    {
        Settings settings = await DataContext.Settings.FirstOrDefaultAsync();

        if (settings == null)
        {
            throw new Exception("The system is not configured correctly");
        }

        settings.SerialNo = serialNo;
        settings.LicenceeCompany = licenceeCompany;
        settings.LicenceeEmailAddresss = licenceeEmailAddress;
        settings.LicenceeName = licenceeName;
        // Registered is reset, so the system counts as unregistered until UpdateLicenceAsync
        // stores a licence.
        settings.Registered = false;
        settings.Edition = edition;
        settings.SerialToken = serialToken;
        settings.IsSubscription = isSubscription;

        await DataContext.SaveChangesAsync();
    }

    public async Task UpdateLicenceAsync(string licence, DateTime expiry, LicenceType licenceType, string licenceToken)
    {
        var setting = await DataContext.Settings.FirstOrDefaultAsync();

        if (setting == null)
        {
            throw new Exception("The system is not configured correctly");
        }

        // The salt is derived from the SerialNo already stored by UpdateRegistrationDetailsAsync.
        // The licence text is kept only in its encrypted form, keyed by that salt.
        setting.LicenceSalt = HashHelper.CalculateMD5Hash(setting.SerialNo);
        setting.Licence = EncryptionHelper.EncryptString(licence, setting.LicenceSalt);
        setting.LicenceExpiry = expiry;
        setting.LicenceType = licenceType;
        setting.Registered = true;
        setting.LicenceToken = licenceToken;

        await DataContext.SaveChangesAsync();
    }

    public async Task<bool> CheckRegistrationAsync()
    {
        var settings = await DataContext.Settings.FirstOrDefaultAsync();

        if (settings == null) return false;
        // A row counts as registered only with a non-blank Licence and Registered true.
        // UnRegisterAsync clears both.
        if (string.IsNullOrWhiteSpace(settings.Licence)) return false;

        return settings.Registered;
    }

    public bool CheckRegistration()
    {
        var settings =  DataContext.Settings.FirstOrDefault();

        if (settings == null) return false;
        if (string.IsNullOrWhiteSpace(settings.Licence)) return false;

        return settings.Registered;
    }

    public async Task<bool> HasAdminPasswordAsync()
    {
        var settings = await DataContext.Settings.FirstOrDefaultAsync();

        if (settings == null) return false;

        // Both a username and a stored password hash must be non-blank.
        return !string.IsNullOrWhiteSpace(settings.Username) && !string.IsNullOrWhiteSpace(settings.AdminPassword);
    }

    public async Task SetAdminCredentialsAsync(string username, string emailAddress, string password)
    {
        var settings = await DataContext.Settings.FirstOrDefaultAsync();

        if (settings == null)
        {
            // With no settings row yet, Settings.Default is added, so this call can create the row
            // on first setup.
            settings = Settings.Default;
            DataContext.Settings.Add(settings);
        }

        settings.Username = username;
        // Only the hash is stored, and ValidateCredentialsAsync checks against it with
        // VerifyPasswordHash.
        settings.AdminPassword = HashHelper.CalculatePasswordHash(password);
        settings.AdminEmailAddress = emailAddress;
        settings.IsConfigured= true;
        
        await DataContext.SaveChangesAsync();
    }

    public async Task UnRegisterAsync()
    {
        var settings = await DataContext.Settings.FirstOrDefaultAsync();

        if (settings == null)
        {
            throw new Exception("The system is not configured correctly");
        }

        // Clearing Licence and Registered is enough for CheckRegistration to return false.
        settings.SerialNo = null;
        settings.Licence = null;
        settings.LicenceSalt = null;
        settings.Registered = false;

        await DataContext.SaveChangesAsync();
    }

    public async Task SetPasswordAsync(string password)
    {
        var settings = await DataContext.Settings.FirstOrDefaultAsync();
        // Unlike SetAdminCredentialsAsync, this throws rather than creating the row, and it
        // changes only the password.
        if (settings == null)
        {
            throw new Exception("System is not configured properly");
        }

        settings.AdminPassword = HashHelper.CalculatePasswordHash(password);
        settings.IsConfigured = true;
        await DataContext.SaveChangesAsync();
    }

    public async Task<bool> ValidateCredentialsAsync(string username, string password)
    {
        var settings = await DataContext.Settings.FirstOrDefaultAsync();

        if (settings == null) return false;

        // string.Equals compares usernames ordinally and case-sensitively. A missing row fails
        // validation.
        return string.Equals(settings.Username, username) && HashHelper.VerifyPasswordHash(password, settings.AdminPassword);
    }

    public async Task UpdateVersionNumberAsync()
    {
        var settings = await DataContext.Settings.FirstOrDefaultAsync();

        if (settings == null)
        {
            settings = Settings.Default;
            DataContext.Settings.Add(settings);
        }

        // When the stored string already matches the code version, nothing is saved.
        // DatabaseModelUpdated therefore changes only on a real version change, and it is recorded
        // in local time.
        if (settings.VersionNo != null && settings.VersionNo.Equals(RainyDayVariables.Version.ToString())) return;

        settings.VersionNo = RainyDayVariables.Version.ToString();
        settings.DatabaseModelUpdated = DateTime.Now;

        await DataContext.SaveChangesAsync();
    }

    public async Task UpdateAdminEmailAddressAsync(string adminEmailAddress)
    {
        var settings = await DataContext.Settings.FirstOrDefaultAsync();
        if (settings == null)
        {
            throw new Exception("System is not configured properly");
        }

        settings.AdminEmailAddress = adminEmailAddress;
        await DataContext.SaveChangesAsync();
    }

    public async Task AddOrUpdateAsync(Settings settings)
    {
        var existing = await DataContext.Settings.FirstOrDefaultAsync();
        
        if (existing == null)
        {
            DataContext.Settings.Add(settings);
        }
        else
        {
            // The existing tracked row is kept and updated from the argument, so it stays the row
            // that every other method here reads.
            PropertyMapper.Map(settings, existing);
            DataContext.Settings.Update(existing);
        }

        await DataContext.SaveChangesAsync();
    }
}
