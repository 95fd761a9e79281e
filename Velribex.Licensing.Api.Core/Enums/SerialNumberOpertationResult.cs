/*
 * Outcome codes for serial number claims and validations, checked by
 * ErrorHelper.ValidateSerialNumberOperationResult.
 */
namespace Velribex.Licensing.Api.Core.Enums
{
    public enum SerialNumberOpertationResult
    {
        /// <summary>
        /// Values agree with LicenceOperationResult only up to 10; from 11 on the same number means
        /// different things, e.g. 13 is InvalidEdition here but IncorrectVersion there.
        /// </summary>
        Unknown = 0,
        Ok = 1,
        InvalidDetails = 2,
        AlreadyClaimed = 3,
        AlreadyClaimedOwner = 4,
        Revoked = 5,
        Error = 6,
        NotFound = 7,
        InvalidName = 8,
        OkIssued = 9,
        InvalidProduct = 10,
        IncorrectVersion = 11,
        InvalidSerialNumber = 12,
        InvalidEdition = 13,
        SubscriptionExpiredOrInvalid = 14
    }
}
