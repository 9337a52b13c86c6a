namespace QUALETRO.Types.Decoder
{
    public enum PixelFormatModeOperation : int
    {
        /// <summary>
        /// Automatic is zero, so a default-initialized value lets the format be picked
        /// automatically.
        /// </summary>
        UseAutomaticPixelFormat = 0,
        UseExplicitPixelFormat,
        /// <summary>
        /// The output follows the highest pixel format among the streams it shows.
        /// </summary>
        EnforceHighest
    }
}
