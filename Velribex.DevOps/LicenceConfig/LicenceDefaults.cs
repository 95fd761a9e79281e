/*
 * Holds licence settings that are read once from StringPool in the static constructor and handed
 * out through static getters, and BrineRelActivator reads the salt and vendor name from here.
 */
using System.Collections.Generic;
using Strings;

namespace LicenceConfig
{
    class LicenceDefaults
    {
        static readonly string salt;
        static readonly string productName;
        static readonly string vendorName;
        static readonly List<string> disallowedNames;
        static readonly List<string> allowedNames;

        /// <summary>
        /// The static constructor runs before any getter is first used, so every getter sees fully
        /// populated values; the lists hold eight disallowed names and four allowed names.
        /// </summary>
        static LicenceDefaults()
        {
            salt = StringPool.PooledString0();
            productName = StringPool.PooledString1();
            vendorName = StringPool.PooledString2();
            disallowedNames = new List<string>()
            {
                StringPool.PooledString3(), StringPool.PooledString4(), StringPool.PooledString5(), StringPool.PooledString6(),
                StringPool.PooledString7(), StringPool.PooledString8(), StringPool.PooledString9(), StringPool.PooledString10()
            };
            allowedNames = new List<string>()
            {
                StringPool.PooledString11(), StringPool.PooledString12(), StringPool.PooledString13(), StringPool.PooledString14()
            };
        }

        internal static string GetSalt()
        {
            return salt;
        }

        internal static string GetProductName()
        {
            return productName;
        }

        internal static string GetVendorName()
        {
            return vendorName;
        }

        /// <summary>
        /// Returns the shared list instance itself, so any change a caller makes is seen by every
        /// later caller.
        /// </summary>
        internal static List<string> GetDisallowedNames()
        {
            return disallowedNames;
        }

        internal static List<string> GetAllowedNames()
        {
            return allowedNames;
        }
    }
}
