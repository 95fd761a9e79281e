/*
 * Holds product text and two key-string lists, all read once from StringTable when the class is
 * first used and then served by static getters without further decoding.
 */
namespace LicenceBootstrap {
    using TextResources;


    internal class ProductConstants {
        private static readonly string primarySetting;
        private static readonly string productName;
        private static readonly string productNotice;
        private static readonly System.Collections.Generic.List<string> primaryKeyStrings;
        private static readonly System.Collections.Generic.List<string> secondaryKeyStrings;


        /// <summary>
        /// Runs once, before any getter returns. The primary list takes the eight strings from
        /// slots 3 to 10 and the secondary list the four from slots 11 to 14, each in slot order.
        /// </summary>
        static ProductConstants() {
            primarySetting = StringTable.GetCachedString0();
            productName = StringTable.GetCachedString1();
            productNotice = StringTable.GetCachedString2();
            primaryKeyStrings = new System.Collections.Generic.List<string>() {
                StringTable.GetCachedString3(), StringTable.GetCachedString4(), StringTable.GetCachedString5(), StringTable.GetCachedString6(), StringTable.GetCachedString7(), StringTable.GetCachedString8(), StringTable.GetCachedString9(), StringTable.GetCachedString10(),
            };
            secondaryKeyStrings = new System.Collections.Generic.List<string>() {
                StringTable.GetCachedString11(), StringTable.GetCachedString12(), StringTable.GetCachedString13(), StringTable.GetCachedString14(),
            };
        }
        
        /// <summary>
        /// The value comes from StringTable slot 0, decoded during type initialization.
        /// </summary>
        internal static string GetPrimarySetting() {
            return primarySetting;
        }
        
        internal static string GetProductName() {
            return productName;
        }
        
        internal static string GetProductNotice() {
            return productNotice;
        }
        
        /// <summary>
        /// Returns the same List instance on every call, so an Add or Remove by one caller is seen
        /// by all others.
        /// </summary>
        internal static System.Collections.Generic.List<string> GetPrimaryKeyStrings() {
            return primaryKeyStrings;
        }
        
        internal static System.Collections.Generic.List<string> GetSecondaryKeyStrings() {
            return secondaryKeyStrings;
        }
    }
}
