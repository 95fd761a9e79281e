/*
 * Converts the result codes of serial number and licence operations into exceptions, so a caller
 * checks an outcome with one call and carries on only if nothing was thrown. Each method switches
 * on one enum, maps each listed code to an Exception with a message fit to show a user, and
 * returns normally for any code it does not list. Both methods are static and hold no state, so
 * they can be called in any order.
 */
using Velribex.Licensing.Api.Core.Enums;

namespace Velribex.Licensing.Api.Core.Helpers
{
    public static class ErrorHelper
    {
        /// <summary>
        /// Throws for the listed codes; Ok, OkIssued, AlreadyClaimedOwner and
        /// SubscriptionExpiredOrInvalid are not listed and reach the default branch, so they return
        /// without an exception.
        /// </summary>
        public static void ValidateSerialNumberOperationResult(SerialNumberOpertationResult validationResult)
        {
            switch (validationResult)
            {
                case SerialNumberOpertationResult.AlreadyClaimed:
                    throw new Exception("The serial number has already been claimed");
                // Unknown is the enum's zero value, so a response whose Result was never set is
                // reported as an error here instead of passing.
                case SerialNumberOpertationResult.Unknown:
                case SerialNumberOpertationResult.Error:
                    throw new Exception("Error occurred duing serial number validation");
                case SerialNumberOpertationResult.InvalidDetails:
                    throw new Exception("Details do not match the stored information");
                case SerialNumberOpertationResult.InvalidName:
                    throw new Exception("Invalid licencee name");
                case SerialNumberOpertationResult.NotFound:
                    throw new Exception("Serial number not found");
                case SerialNumberOpertationResult.Revoked:
                    throw new Exception("The serial number has been revoked. Contact support for more details.");
                case SerialNumberOpertationResult.InvalidProduct:
                    throw new Exception("The serial number is not for the specified product");
                case SerialNumberOpertationResult.IncorrectVersion:
                    throw new Exception("The serial number is not valid for the speficied version");
                case SerialNumberOpertationResult.InvalidEdition:
                    throw new Exception("The edition does not match the serial number purchased");
                case SerialNumberOpertationResult.InvalidSerialNumber:
                    throw new Exception("The serial number is not valid");
                // Any value not matched above, including a number cast into the enum that has no
                // name, returns normally and so counts as success for the caller.
                default:
                    break;
            }
        }

        /// <summary>
        /// Same pattern for licence outcomes; Ok, OkIssued, Valid, AlreadyClaimedOwner and
        /// SubscriptionExpiredOrInvalid are not listed, so they return without throwing.
        /// </summary>
        public static void ValidateLicenceOperationResult(LicenceOperationResult validationResult)
        {
            switch (validationResult)
            {
                case LicenceOperationResult.AlreadyClaimed:
                    throw new Exception("The licence has already been claimed");
                case LicenceOperationResult.Unknown:
                case LicenceOperationResult.Error:
                    throw new Exception("Error occurred duing licence validation");
                case LicenceOperationResult.InvalidDetails:
                // Three different data-mismatch codes share one message, so the exception text
                // alone cannot tell the caller which check failed.
                case LicenceOperationResult.DataValidationFailure:
                case LicenceOperationResult.InvalidCustomerData:
                    throw new Exception("Details do not match the stored information");
                case LicenceOperationResult.InvalidName:
                    throw new Exception("Invalid licencee name");
                case LicenceOperationResult.NotFound:
                    throw new Exception("Licence not found");
                case LicenceOperationResult.Revoked:
                    throw new Exception("The licence has been revoked. Contact support for more details.");
                case LicenceOperationResult.InvalidProductDetails:
                    throw new Exception("The licence is not for the specified product");
                case LicenceOperationResult.IncorrectVersion:
                    throw new Exception("The licence is not valid for the speficied version");
                // The two version-direction codes get their own messages, separate from the
                // general IncorrectVersion message above.
                case LicenceOperationResult.LicenceToFutureVersion:
                    throw new Exception("The licence is for a newer version than specified");
                case LicenceOperationResult.LicencedToPreviousVersion:
                    throw new Exception("The licence is for a previous version of the product");
                case LicenceOperationResult.InvalidServerDetails:
                    throw new Exception("The licence is for a different server or database than specified");
                case LicenceOperationResult.BlockedSerialNo:
                    throw new Exception("The serial numnber is blocked");
                case LicenceOperationResult.Expired:
                    throw new Exception("The licence has expired");
                case LicenceOperationResult.InvalidCompany:
                    throw new Exception("Company name is invalid");
                case LicenceOperationResult.InvalidLicence:
                    throw new Exception("The licence is invalid");
                case LicenceOperationResult.InvalidEdition:
                    throw new Exception("The edition does not match the serial number purchased");
                // Unlisted codes fall through and the method returns normally, as in the serial
                // number method.
                default:
                    break;
            }
        }
    }
}
