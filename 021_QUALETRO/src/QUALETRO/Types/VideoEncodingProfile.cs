/*
 * H.264 encoding profiles; the default zero value selects Baseline.
 */
namespace QUALETRO.Types
{
    public enum VideoEncodingProfile : int
    {
        Baseline = 0,
        Main = 1,
        High = 2,
        High10 = 3,
        High422 = 4,
        High444 = 5,
        Cavlc444Intra = 6
    }
}
