/*
 * Holds static settings: a timing-log switch and the label for unnamed modules.
 */
namespace ValvoRo.JalriTia
{
    public static class JalriTiaConfig
    {
        public static bool EnableTimingLogging { get; set; }

        internal static readonly string DefaultModuleName = "(unnamed)";
    }
}
