/*
 * Sets up the self-hosted ServiceStack host, which finds its services in the authenticator service
 * assembly. Configure makes JSON output carry type names, initializes the user database and a
 * default admin, and enables CORS. A pre-request filter echoes each request's Origin header back
 * as Access-Control-Allow-Origin.
 */
using System.Reflection;
using Funq;
using ServiceStack;
using QUALETRO.WebServiceHost.Utils;

namespace QUALETRO.Device.WebServiceHost
{
    public class AppHost : AppSelfHostBase
    {
        public AppHost()
            : base("Sv2SelfHost", typeof(UserAuthenticator.ServiceInterface.UserAuthenticatorService).Assembly)
        {

        }

        /// <summary>
        /// Configure the container with the necessary routes for your ServiceStack application.
        /// </summary>
        public override void Configure(Container container)
        {
            ServiceStack.Text.JsConfig.IncludeTypeInfo = true; //Very important, include the type name when serializing.

            UserDatabase.InitDatabase(Plugins, container);
            UserDatabase.CreateDefaultAdminIfNeeded(container);

            // The cast selects the overload that takes an origin whitelist; here that whitelist is
            // null and credentials are off.
            Plugins.Add(new CorsFeature((System.Collections.Generic.ICollection<string>)null, "GET, POST, PUT, DELETE, PATCH, OPTIONS", "Content-Type, Allow, Authorization", false));

            System.Action<ServiceStack.Web.IRequest, ServiceStack.Web.IResponse> preRequestFilter = (httpReq, httpRes) => {

                // Header names match case-insensitively, so "Origin" and "ORIGIN" both count, and
                // each match echoes its value.
                foreach (var header in httpReq.Headers.AllKeys)
                {
                    if (header.EqualsIgnoreCase("origin"))
                    {
                        var origin = httpReq.Headers[header];

                        httpRes.AddHeader("Access-Control-Allow-Origin", origin);
                    }
                }
            };

            PreRequestFilters.Add(preRequestFilter);
        }
    }
}
