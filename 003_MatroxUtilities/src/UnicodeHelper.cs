using System;
using System.Text;

namespace Matrox.Utilities
{
    /// <summary>
    /// Provides Unicode-related helper methods
    /// </summary>
    public static class UnicodeHelper
    {
        /// <summary>
        /// A convenient wrapper that converts byte stream into string.
        /// </summary>
        /// <remarks>Warning:
        /// (1) Only use with unicode encoding (2) It assumes as end of string "\0" (3) It will not return a string with '\0' into the middle.
        /// </remarks>
        /// <param name="value">the stream to convert to string blindly assuming that the stream contains the string</param>
        /// <returns>the string converted from the stream if non null</returns>
        public static string GetString(byte[] value)
        {
            string rVal = string.Empty;
            // Null or empty input returns string.Empty.
            if (value != null && value.Length > 0)
            {
                rVal = Encoding.Unicode.GetString(value);
                // Cuts at the first NUL. For example, "ab\0cd" gives "ab". With no NUL, the whole
                // decoded text is returned.
                int index = rVal.IndexOf('\0');
                if (index != -1)
                {
                    rVal = rVal.Substring(0, index);
                }
            }
            return rVal;
        }

        /// <summary>
        /// A convenient wrapper that converts a string into a units stream.
        /// </summary>
        /// <remarks>Warning:
        /// (1) Only use with unicode encoding (2) The target must have a Length, remaining space is filled with 0
        /// (3) Appends a string terminator '\0' at the end, which may result into the target string being shorter.
        /// </remarks>
        /// <param name="source">the string to convert as a unicode byte stream</param>
        /// <param name="value">the target stream to set, it must have a Length, remaining space is zeroed</param>
        public static void GetBytes(string source, byte[] value)
        {
            if (value != null)
            {
                // Cleared first, so bytes past the copied text read as NUL.
                Array.Clear(value, 0, value.Length);
                if (source != null && source.Length > 0)
                {
                    byte[] convertedBytes = Encoding.Unicode.GetBytes(source);
                    // Text longer than the buffer is cut with no NUL left. For example, "abc" (6
                    // bytes) into a 4-byte buffer keeps "ab".
                    Array.Copy(convertedBytes, value, Math.Min(convertedBytes.Length, value.Length));
                }
            }
        }
    }
}
