/*
 * Kinds of notification, covering settings tests, licence problems, backup failures and the
 * expiring, expired or invalid states of the PAT.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum NotificationType
    {
        SettingsTest,
        LicenceValidationFailure,
        NotLicenced,
        LicenceExpiredWarning,
        LicenceExpiringWarning,
        BackupFailureWarning,
        PATExpiring,
        PATExpired,
        PATInvalid
    }
}
