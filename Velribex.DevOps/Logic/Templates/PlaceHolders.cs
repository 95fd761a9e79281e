/*
 * Defines the tokens that notification templates use, grouped by where their values come from.
 * NotificationHelper maps each token to a value and replaces every literal occurrence, braces
 * included, in the subject and body.
 */
namespace Velribex.DevOps.Logic.Templates
{
    public class PlaceHolders
    {
        public class Organisation
        {
            public const string Name = "{OrgName}";
            public const string PATExpiryDate = "{PATExpiryDate}";
        }

        public class Licence
        {
            public const string ExpiryDate = "{LicenceExpiryDate}";
            public const string LicenceeName = "{LicenceeName}";
            public const string LicenceeCompany = "{LicenceeCompany}";
        }

        public class System
        {
            public const string ProductName = "{ProductName}";
            public const string ProductVersion = "{ProductVersion}";
            public const string DateStamp = "{DateStamp}";
            public const string ErrorMessage = "{ErrorMessage}";
        }
    }
}
