/*
 * Stores fifteen strings as one masked byte array and unmasks the whole array once when the type
 * initializes. Each string is decoded as UTF-8 on its first request and kept in a cache slot for
 * later calls. Each getter fixes a slot number and a byte range, and ProductConstants reads all
 * fifteen.
 */
using System.Runtime.InteropServices;

namespace TextResources {
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal class StringTable 
	{
        #region Fields

        /// <summary>
        /// Holds the masked form until the static constructor runs and plain UTF-8 bytes
        /// afterwards, so it must be unmasked exactly once.
        /// </summary>
        internal static byte[] StringBytes = new byte[] {154, 234, 159, 239, 151, 150, 159, 233, 143, 225, 230, 145, 146, 138, 144, 145, 131, 142, 149, 128, 250, 142, 248, 144, 246, 139, 136, 130, 247, 133, 141, 135, 186, 202, 202, 190, 220, 238, 229, 227, 251, 199, 225, 248, 166, 197, 229, 230, 241, 238, 232, 212, 216, 244, 235, 216, 229, 202, 216, 218, 249, 205, 221, 239, 128, 219, 171, 168, 191, 182, 165, 166, 141, 185, 169, 155, 140, 215, 160, 164, 171, 152, 188, 168, 153, 190, 185, 190, 145, 146, 163, 188, 164, 186, 223, 186, 147, 190, 131, 176, 248, 183, 135, 249, 152, 182, 166, 238, 242, 136, 134, 128, 153, 235, 130, 139, 178, 154, 151, 180, 179, 226, 224, 158, 177, 226, 185, 147, 102, 24, 91, 25, 23, 118, 124, 89, 103, 85, 106, 96, 68, 19, 29, 18, 8, 94, 121, 123, 114, 118, 122, 104, 102, 81, 27, 87, 70, 125, 122, 80, 92, 99, 112, 104, 95, 66, 110, 58, 103, 79, 77, 96, 97, 58, 57, 53, 52, 34, 41, 55, 46, 46, 50, 44, 35, 61, 34, 32, 56, 36, 37, 59, 94, 90, 70, 92, 92, 65, 92, 43, 16, 6, 5, 50, 18, 6, 10, 1, 27, 9, 28, 41, 12, 16, 26, 24, 1, 0, 25, 30, 24, 22, 24, 48, 36, 63, 45, 59, 62, 61, 37, 62, 39};
        /// <summary>
        /// There is one slot per getter, and a null slot means that string has not been decoded
        /// yet.
        /// </summary>
        internal static string?[] CachedStrings = new string?[0 + 15];

        #endregion Fields

        #region Constructors

        static StringTable()
        {
            // XOR with both the position and 170 makes equal plain bytes mask differently at
            // different positions. Because XOR undoes itself, a second pass would restore the
            // masked bytes.
            for (int index = 0; index < StringBytes.Length; index++) {
                StringBytes[index] = (byte)(StringBytes[index] ^ index ^ 170);
            }
        }

        #endregion Constructors

        #region Static Methods

        /// <summary>
        /// Helper method that decodes a string from the packed bytes and caches it.
        /// </summary>
        /// <param name="index">Index of this string in the cache</param>
        /// <param name="startIndex">Starting position of this strings value in the packed bytes</param>
        /// <param name="length">Length of this strings value in the packed bytes</param>
        private static string setString(int index, int startIndex, int length) {
            // startIndex and length count bytes, not characters, so a range must not split a
            // multi-byte UTF-8 sequence.
            var result = System.Text.Encoding.UTF8.GetString(StringBytes, startIndex, length);
            CachedStrings[index] = result;
            return result;
        }

        /// <summary>
        /// The ranges run back to back: 0 plus 36 gives 36, 36 plus 15 gives 51, 51 plus 124 gives
        /// 175, and so on up to 223 plus 10, which ends at 233. Changing one length means shifting
        /// every later start.
        /// </summary>
        public static string GetCachedString0() => CachedStrings[0] ?? setString(0, 0, 36);
        public static string GetCachedString1() => CachedStrings[1] ?? setString(1, 36, 15);
        public static string GetCachedString2() => CachedStrings[2] ?? setString(2, 51, 124);
        public static string GetCachedString3() => CachedStrings[3] ?? setString(3, 175, 3);
        public static string GetCachedString4() => CachedStrings[4] ?? setString(4, 178, 3);
        public static string GetCachedString5() => CachedStrings[5] ?? setString(5, 181, 3);
        public static string GetCachedString6() => CachedStrings[6] ?? setString(6, 184, 3);
        public static string GetCachedString7() => CachedStrings[7] ?? setString(7, 187, 3);
        public static string GetCachedString8() => CachedStrings[8] ?? setString(8, 190, 3);
        public static string GetCachedString9() => CachedStrings[9] ?? setString(9, 193, 3);
        public static string GetCachedString10() => CachedStrings[10] ?? setString(10, 196, 3);
        public static string GetCachedString11() => CachedStrings[11] ?? setString(11, 199, 4);
        public static string GetCachedString12() => CachedStrings[12] ?? setString(12, 203, 8);
        public static string GetCachedString13() => CachedStrings[13] ?? setString(13, 211, 12);
        public static string GetCachedString14() => CachedStrings[14] ?? setString(14, 223, 10);


        #endregion Static Methods
	} // End of StringTable
} // End of TextResources
