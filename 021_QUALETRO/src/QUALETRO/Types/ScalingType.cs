/*
 * Five modes from 0 to 4; only NoScalingAtTopLeft at 0 shares its number with the decoder enum's
 * matching mode.
 */
namespace QUALETRO.Types
{
    public enum ScalingType : int
    {
        NoScalingAtTopLeft = 0,
        NoScalingAtCenter = 1,
        ScaleToFitDestination = 2,
        ScaleToFillButKeepContentAspectRatio = 3,
        ScaleToFitAllContent = 4
    }
}
