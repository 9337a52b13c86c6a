/*
 * Registers the decoder's request types on the ServiceStack listener, each with a URL path and
 * HTTP verb. DecoderContextService handles each type through its Get, Put, Post or Delete overload
 * for that type. Braced path segments fill the request property of the same name.
 */
using System.Text;
using Garvevik.Device.ServiceInterface;
using Garvevik.WebServiceModel;
using ServiceStack.WebHost.Endpoints.Support;

namespace Garvevik.Decoder.ServiceInterface
{
    public static class DecoderRouteConfiguration
    {
        public static void Add(HttpListenerBase listener)
        {
            // The settings read and write requests share one path and are told apart only by GET
            // versus PUT.
            listener.Routes
                    // Stream settings
                    .Add<GetAllDecodeStreams>("/api/context/settings/decoder/streams", "GET")
                    .Add<GetDecodeStream>("/api/context/settings/decoder/streams/{Id}", "GET")
              
                    // FileSystem
                    .Add<BeginFileUpload>("/api/upload/begin", "POST")
                    .Add<EndFileUpload>("/api/upload/end/{SessionKey}", "POST")
                    .Add<DeleteFile>("/api/upload/{FileName}", "DELETE")
                    .Add<DeleteFiles>("/api/upload/files", "DELETE")

                    // Context
                    .Add<DecoderContextRequest>("/api/decoder/context", "GET")
                    .Add<GetDecoderSettingsRequest>("/api/decoder/context/settings", "GET")
                    .Add<SetDecoderSettingsRequest>("/api/decoder/context/settings", "PUT")
                    ;

        }
    }
}
