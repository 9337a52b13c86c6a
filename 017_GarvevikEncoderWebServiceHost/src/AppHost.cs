/*
 * Self-hosts the encoder's ServiceStack web services, with handlers found in the device and
 * encoder service-interface assemblies. Configure adds a serializer plugin, then the routes,
 * authorization and CORS setup from shared helpers.
 */
using System.Text;
using System.Reflection;

using Funq;
using ServiceStack.WebHost.Endpoints;

using Garvevik.Device.ServiceInterface;
using Garvevik.Encoder.ServiceInterface;


namespace Garvevik.Encoder.WebServiceHost
{
    public class AppHost : AppHostHttpListenerLongRunningBase
    {
        /// <summary>
        /// The base constructor gets the service name, a count of 50 and the two assemblies to scan
        /// for services.
        /// </summary>
        public AppHost()
            : base( "Garvevik.Encoder.WebServiceHost",
                50,
                typeof( CommandService ).Assembly,          /* Garvevik.Device.ServiceInterface */
                typeof( EncoderContextService ).Assembly )  /* Garvevik.Encoder.ServiceInterface */
        {
        }

        public override void Configure( Container container )
        {
            this.Plugins.Add( new PrecompiledSerializer() );
            
            //Add Routes
            Configuration.AddRoute( this );
            EncoderRouteConfiguration.Add( this );

            //Configure authorization
            Configuration.ConfigureAuth( this, container );

            //Configure CORS
            Configuration.ConfigureCors( this, container );
        }
    }
}
