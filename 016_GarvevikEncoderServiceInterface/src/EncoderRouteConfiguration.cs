/*
 * Maps each encoder request type to a URL and HTTP verb so that ServiceStack sends it to the
 * matching Get or Put overload of EncoderContextService.
 */
using ServiceStack.WebHost.Endpoints;
using ServiceStack.WebHost.Endpoints.Support;
namespace Garvevik.Encoder.ServiceInterface
{
    using Garvevik.WebServiceModel;

    public static class EncoderRouteConfiguration
    {
        public static void Add(HttpListenerBase listener)
        {
            // The settings path is registered twice, GET reading and PUT writing, and the verb
            // alone selects the request type; the section routes sit under a separate
            // context/settings/encoder prefix.
            listener.Routes
                .Add<GetCapture>("/api/context/settings/encoder/capture", "GET")
                .Add<GetAudioCapture>("/api/context/settings/encoder/capture/audio", "GET")
                .Add<GetVideoCapture>("/api/context/settings/encoder/capture/video", "GET")
                .Add<GetHdmiEdid>("/api/context/settings/encoder/hdmi_in_edid", "GET")
                .Add<GetDefaultImage>("/api/context/settings/encoder/default_image", "GET")
                .Add<GetEncoderVideoOutput>("/api/context/settings/encoder/video_output", "GET")
                .Add<GetMultiCast>("/api/context/settings/encoder/multicast", "GET")
                .Add<GetEncoding>("/api/context/settings/encoder/encoding", "GET")
                .Add<EncoderContextRequest>("/api/encoder/context", "GET")
                .Add<GetEncoderSettingsRequest>("/api/encoder/context/settings", "GET")
                .Add<SetEncoderSettingsRequest>("/api/encoder/context/settings", "PUT");
        }
    }
}
