namespace QUALETRO.Types
{
    /// <summary>
    /// Helpers to recognise Streamer modules and read their protocol settings without knowing the
    /// settings type.
    /// </summary>
    public static class StreamerHelper
    {
        /// <summary>
        ///     Indicates if the provided IModule is a Streamer module.
        /// </summary>
        /// <param name="module"> The module to analyse. </param>
        /// <returns> Bool. `true` is it is a Streamer module. </returns>
        public static bool IsAStreamerModule(IModule module)
        {
            // Throws if module is null, since GetType is called on it directly.
            var moduleType = module.GetType();

            // Matches any Streamer closed over some settings type, but not a subclass of Streamer,
            // whose own type is not a constructed Streamer.
            return moduleType.IsConstructedGenericType && moduleType.GetGenericTypeDefinition() == typeof(Streamer<>);
        }

        /// <summary>
        ///     Provide the `Settings` for the provided object. This object must be
        ///     a Streamer object.
        /// </summary>
        /// <Remarks>
        ///     The returned object is not a copy.
        /// </Remarks>
        /// <param name="streamer"> A Streamer module where to get the settings from. </param>
        /// <returns>
        ///     A `StreamingProtocolSettingsBase` object. If the provided object was
        ///     not a Streamer, returns null.
        /// </returns>
        public static StreamingProtocolSettingsBase GetBaseSettings(IModule streamer)
        {
            // Only the six listed settings types are recognised; a Streamer over any other
            // settings type yields null here even though IsAStreamerModule returns true.
            if (streamer is Streamer<MPEG2TSSettings> mpeg2streamer)
            {
                return mpeg2streamer.Settings;
            }

            if (streamer is Streamer<SRTSettings> srtStreamer)
            {
                return srtStreamer.Settings;
            }

            if (streamer is Streamer<RTPSettings> rtpStreamer)
            {
                return rtpStreamer.Settings;
            }

            if (streamer is Streamer<RTMPSettings> rtmpStreamer)
            {
                return rtmpStreamer.Settings;
            }

            if (streamer is Streamer<RTSPSettings> rtspStreamer)
            {
                return rtspStreamer.Settings;
            }

            if (streamer is Streamer<HLSSettings> hlsStreamer)
            {
                return hlsStreamer.Settings;
            }

            return null;
        }

        /// <summary>
        ///     Provide the `Settings` for the provided object as a specliazed
        ///     `HLSSettings` object.
        /// </summary>
        /// <Remarks>
        ///     The object spawn here is not a copy, but a reference to the module
        ///     settings inside the Streamer module.
        /// </Remarks>
        /// <param name="streamer"> A Streamer module where to get the settings from. </param>
        /// <returns>
        ///     A `HLSSettings` object. `null` in case the module provided is not
        ///     a Streamer module, or if the settings was not of type `HLSSettings`.
        /// </returns>
        public static HLSSettings GetHLSSettings(IModule streamer)
        {
            // Returns the live settings object, so changes made through it alter the module
            // directly.
            return (streamer as Streamer<HLSSettings>)?.Settings;
        }
    }
}
