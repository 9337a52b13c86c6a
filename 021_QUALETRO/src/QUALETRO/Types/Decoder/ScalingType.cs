namespace QUALETRO.Types.Decoder
{
    // Video stream display modes
    public enum ScalingType : int
    {
        /// <summary>
        /// These three values do not line up with QUALETRO.Types.ScalingType, where 1 is
        /// NoScalingAtCenter, so the two must not be cast into each other.
        /// </summary>
        NoScale = 0,    // display uncropped and unscaled video at top left
        ScaleToFit,		// force scale video to target area size
        ScaleToFill     // preserve AR and scale video to fill area with cropping
    };
};
