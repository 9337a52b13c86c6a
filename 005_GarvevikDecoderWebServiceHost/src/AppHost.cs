/*
 * Sets up the web service host, which takes its services from the assemblies that hold
 * CommandService and DecoderContextService. Configure runs when the host is initialised and adds,
 * in order, a precompiled serializer plugin, the routes, authentication and CORS.
 */
using System.Reflection;
using Funq;
using Garvevik.Device.ServiceInterface;
using Garvevik.Decoder.ServiceInterface;
using ServiceStack.WebHost.Endpoints;

namespace Garvevik.Decoder.WebServiceHost
{
    public class AppHost
        : ServiceStack.WebHost.Endpoints.AppHostHttpListenerLongRunningBase
    {
        public AppHost()
			: base("Garvevik.Decoder.WebServiceHost", 50, typeof(CommandService).Assembly, typeof(DecoderContextService).Assembly) { }

        public override void Configure(Container container)
        {
            //Serializer precompiled for performance
            Plugins.Add(new PrecompiledSerializer());

            //Register DeviceService
            Configuration.AddRoute(this);
            // Decoder routes are added after the shared routes from Configuration.AddRoute.
            DecoderRouteConfiguration.Add(this);

            // Lets configure Authentication feature
            Configuration.ConfigureAuth(this, container);

            // Configure CORS
            Configuration.ConfigureCors(this, container);
        }
    }
}
