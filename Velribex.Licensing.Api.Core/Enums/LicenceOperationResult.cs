/*
 * Outcome codes for licence operations, returned in the Result of the licence responses and turned
 * into exceptions by ErrorHelper.ValidateLicenceOperationResult.
 */
namespace Velribex.Licensing.Api.Core.Enums
{
    public enum LicenceOperationResult
    {
        /// <summary>
        /// Unknown is zero, so a Result that was never assigned reads as Unknown, which ErrorHelper
        /// reports as an error.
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
        InvalidProductDetails = 10,
        InvalidCompany = 11,
        InvalidServerDetails = 12,
        IncorrectVersion = 13,
        Valid = 14,
        LicencedToPreviousVersion = 15,
        LicenceToFutureVersion = 16,
        DataValidationFailure = 17,
        InvalidLicence = 18,
        BlockedSerialNo = 19,
        InvalidCustomerData = 20,
        Expired = 21,
        SubscriptionExpiredOrInvalid = 22,
        InvalidEdition = 23
    }
}
