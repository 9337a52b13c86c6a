/*
 * Streaming protocol choice; the default zero value selects RTSP.
 */
namespace QUALETRO.Types
{
    public enum StreamingProtocol : int
    {
        RTSP = 0,
        RTMP = 1,
        RTP = 2,
        MPEG2TS = 3,
        SRT = 4,
        HLS = 5
    }
}
