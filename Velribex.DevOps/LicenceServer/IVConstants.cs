/*
 * Holds the initialisation vector string that the licensing clients pass to every payload
 * encryption and decryption.
 */
namespace LicenceServer
{
    internal class IVConstants
    {
        internal const string IVKey = "IV_PLACEHOLDER16";
    }
}
