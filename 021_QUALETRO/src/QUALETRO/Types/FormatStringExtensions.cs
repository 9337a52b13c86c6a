using System.Globalization;

namespace QUALETRO.Types
{
    public static class FormatStringExtensions
    {
        /// <summary>
        /// Fills the format's placeholders with the arguments, culture-invariant like the other
        /// ToString overrides of these types.
        /// </summary>
        public static string FormatStringFor(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
