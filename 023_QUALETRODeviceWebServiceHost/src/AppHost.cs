using Funq;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.Reflection;
using QUALETRO.Device.ServiceInterface;
using QUALETRO.WebServiceHost.Utils;

namespace QUALETRO.Device.WebServiceHost
{
    //Define the Web Services AppHost
    public class AppHost : AppSelfHostBase
    {

        //Tell ServiceStack the name and where to find your web services
        public AppHost()
            : base("Sv2SelfHost", typeof(DeviceServices).Assembly)
        {
        }

        public override void Configure(Container container)
        {
            JsConfig.IncludeTypeInfo = true;
            // The user database has to be registered in the container before the default admin
            // check below can use it.
            UserDatabase.InitDatabase(Plugins, container);
            UserDatabase.CreateDefaultAdminIfNeeded(container);

            // No allowed origins are set here. Instead, the pre-request filter below supplies
            // Access-Control-Allow-Origin for each request.
            Plugins.Add(new CorsFeature((ICollection<string>)null, "GET, POST, PUT, DELETE, PATCH, OPTIONS", "Content-Type, Allow, Authorization", false, null, null));

            /*
             * Add Cross-Origin-Resource-Sharing to accommodate requests from all
             * Request Filters are executed before the services are executed, typically you want to
             * do things like Authentication and other initial request processing before the Request DTO is executed.
             * If you return a non-null value from a Request Filter this response will be returned and all other
             * Request Filters and Service Action are ignored 
             * http://stackoverflow.com/questions/23923122/servicestack-can-authentication-return-result-of-more-than-status-code
             */
            PreRequestFilters.Add((httpReq, httpRes) =>
            {
                foreach (var header in httpReq.Headers.AllKeys)
                {
                    // Header names are matched case-insensitively, and the caller's origin is
                    // echoed back unchanged. A request without an Origin header gets no
                    // allow-origin header.
                    if (header.EqualsIgnoreCase("origin"))
                    {
                        var origin = httpReq.Headers[header];
                        httpRes.AddHeader("Access-Control-Allow-Origin", origin);
                    }
                }
            });

        }
    }
}
