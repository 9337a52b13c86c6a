/*
 * Encoder rate-control mode; the default zero value is Undefined.
 */
namespace QUALETRO.Types
{
    public enum VideoEncodingMode : int
    {
        Undefined = 0,
        RateControlLowLatency = 1,
        RateControlDesktop = 2,
        RateControlHighQuality = 3
    }
}
