/*
 * Stores a set of strings in one byte array and rebuilds each string on demand. The static
 * constructor decodes the whole array in place once. Each PooledStringN accessor then checks its
 * cache slot, and on a miss it calls GetString to read a UTF-8 slice at a fixed offset and length
 * and store the result. The accessors rely on the constructor having run, which the runtime
 * ensures before any static member is used.
 */
using System.Runtime.InteropServices;
#pragma warning disable IDE1006 // Naming Styles
namespace Strings
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class StringPool
    {
        static StringPool()
        {
            // There is one cache slot per accessor, 22 in all, indexed 0 to 21.
            cache = new string[22];
            encodedData = new byte[] { 154, 234, 159, 239, 151, 150, 159, 233, 143, 225, 230, 145, 146, 138, 144, 145, 131, 142, 149, 128, 250, 142, 248, 144, 246, 139, 136, 130, 247, 133, 141, 135, 186, 202, 202, 190, 220, 238, 229, 227, 251, 199, 225, 248, 166, 197, 229, 230, 241, 238, 232, 212, 216, 244, 235, 216, 229, 202, 216, 218, 249, 205, 221, 239, 128, 219, 171, 168, 191, 182, 165, 166, 141, 185, 169, 155, 140, 215, 160, 164, 171, 152, 188, 168, 153, 190, 185, 190, 145, 146, 163, 188, 164, 186, 223, 186, 147, 190, 131, 176, 248, 183, 135, 249, 152, 182, 166, 238, 242, 136, 134, 128, 153, 235, 130, 139, 178, 154, 151, 180, 179, 226, 224, 158, 177, 226, 185, 147, 102, 24, 91, 25, 23, 118, 124, 89, 103, 85, 106, 96, 68, 19, 29, 18, 8, 94, 121, 123, 114, 118, 122, 104, 102, 81, 27, 87, 70, 125, 122, 80, 92, 99, 112, 104, 95, 66, 110, 58, 103, 79, 77, 96, 97, 58, 57, 53, 52, 34, 41, 55, 46, 46, 50, 44, 35, 61, 34, 32, 56, 36, 37, 59, 94, 90, 70, 92, 92, 65, 92, 43, 16, 6, 5, 50, 18, 6, 10, 1, 27, 9, 28, 41, 12, 16, 26, 24, 1, 0, 25, 30, 24, 22, 24, 48, 36, 63, 45, 59, 62, 61, 37, 62, 39, 2, 52, 53, 52, 118, 5, 49, 46, 41, 106, 24, 42, 43, 46, 110, 19, 39, 36, 35, 98, 22, 32, 33, 216, 158, 133 };
            // Each byte is XORed with both its position and a fixed constant, and the result is
            // cast back to byte, so only the low eight bits of the index take part once positions
            // pass 255. A second pass would undo the decoding, so this loop belongs only in the
            // static constructor.
            for (int i = 0; i < encodedData.Length; i++)
            {
                encodedData[i] = (byte)((encodedData[i]) ^ i ^ 170);
            }
        }
        /// <summary>
        /// Decodes length bytes starting at offset and stores the result under index, so later
        /// calls skip the decode.
        /// </summary>
        static string GetString(int index, int offset, int length)
        {
            string str = System.Text.Encoding.UTF8.GetString(encodedData, offset, length);
            cache[index] = str;
            return str;
        }
        /// <summary>
        /// The slices sit back to back, with each offset equal to the previous offset plus its
        /// length: slot 1 starts at 36 because slot 0 covers bytes 0 to 35.
        /// </summary>
        public static string PooledString0() { return cache[0] ?? GetString(0, 0, 36); }
        public static string PooledString1() { return cache[1] ?? GetString(1, 36, 15); }
        public static string PooledString2() { return cache[2] ?? GetString(2, 51, 124); }
        public static string PooledString3() { return cache[3] ?? GetString(3, 175, 3); }
        public static string PooledString4() { return cache[4] ?? GetString(4, 178, 3); }
        public static string PooledString5() { return cache[5] ?? GetString(5, 181, 3); }
        public static string PooledString6() { return cache[6] ?? GetString(6, 184, 3); }
        public static string PooledString7() { return cache[7] ?? GetString(7, 187, 3); }
        public static string PooledString8() { return cache[8] ?? GetString(8, 190, 3); }
        public static string PooledString9() { return cache[9] ?? GetString(9, 193, 3); }
        public static string PooledString10() { return cache[10] ?? GetString(10, 196, 3); }
        public static string PooledString11() { return cache[11] ?? GetString(11, 199, 4); }
        public static string PooledString12() { return cache[12] ?? GetString(12, 203, 8); }
        public static string PooledString13() { return cache[13] ?? GetString(13, 211, 12); }
        public static string PooledString14() { return cache[14] ?? GetString(14, 223, 10); }
        public static string PooledString15() { return cache[15] ?? GetString(15, 233, 5); }
        public static string PooledString16() { return cache[16] ?? GetString(16, 238, 5); }
        public static string PooledString17() { return cache[17] ?? GetString(17, 243, 5); }
        public static string PooledString18() { return cache[18] ?? GetString(18, 248, 5); }
        public static string PooledString19() { return cache[19] ?? GetString(19, 253, 5); }
        public static string PooledString20() { return cache[20] ?? GetString(20, 258, 1); }
        public static string PooledString21() { return cache[21] ?? GetString(21, 259, 0); }
        internal static byte[] encodedData;
        internal static string[] cache;
    }
}
