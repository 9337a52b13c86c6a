/*
 * Classifies stream content as a network receiver or a file reader by testing for specific closed
 * generic types, and extracts the receiver settings from the network kinds. Content of any other
 * type, or null, is neither kind and has no receiver settings.
 */
namespace QUALETRO.Types.Decoder.Extensions
{
    public static class StreamContentExtensions
    {
        /// <summary>
        /// Matches only these four settings types; a NetReceiver built on any other settings type
        /// returns false.
        /// </summary>
        public static bool IsNetReceiver(this IStreamContent streamContent) => streamContent is NetReceiver<NetReceiverSettingsRTSP>
            || streamContent is NetReceiver<NetReceiverSettingsRTP>
            || streamContent is NetReceiver<NetReceiverSettingsMP2TS>
            || streamContent is NetReceiver<NetReceiverSettingsSRT>;

        public static bool IsFileReader(this IStreamContent streamContent) => streamContent is FileReader<FileSettingsLocalStorage>
            || streamContent is FileReader<FileSettingsUSB>;

        /// <summary>
        /// Returns the settings typed as their shared base, so callers need not know the protocol.
        /// Returns null for anything that is not one of the four receivers.
        /// </summary>
        public static NetReceiverSettingsBase NetReceiverSettings(this IStreamContent streamContent)
        {
            NetReceiverSettingsBase netReceiverSettings = null;

            if (streamContent is NetReceiver<NetReceiverSettingsMP2TS> mp2TSNetReceiver)
            {
                netReceiverSettings = mp2TSNetReceiver.Settings;
            }
            else if (streamContent is NetReceiver<NetReceiverSettingsSRT> srtNetReceiver)
            {
                netReceiverSettings = srtNetReceiver.Settings;
            }
            else if (streamContent is NetReceiver<NetReceiverSettingsRTSP> rtspNetReceiver)
            {
                netReceiverSettings = rtspNetReceiver.Settings;
            }
            else if (streamContent is NetReceiver<NetReceiverSettingsRTP> rtpNetReceiver)
            {
                netReceiverSettings = rtpNetReceiver.Settings;
            }

            return netReceiverSettings;
        }
    }
}
