namespace LicenceServer
{
    /// <summary>
    /// Class  which contains IV Key for AES valid IV length is 16
    /// </summary>
    internal class IVConstants
    {
        /// <summary>
        /// IV Key for AES encryption valid length is 16
        /// </summary>
        internal const string IVKey = "IV_KEY_16_CHARS!";
    }
}
