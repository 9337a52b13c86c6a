// Stands in for the ServiceStack framework (not served): the CORS feature. It adds the CORS headers
// to every answer, echoes an Origin of the whitelist, and ends preflight (OPTIONS) requests. Given
// allowed origins as one string (e.g. "*"), its headers are global ones instead: they are added
// before the host's own pre-request filters, which may override them, and the host answers the
// preflight itself. Only the members the device code uses.
using System;
using System.Collections.Generic;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>Cross-origin resource sharing headers.</summary>
    public class CorsFeature : IPlugin
    {
        public const string DefaultMethods = "GET, POST, PUT, DELETE, OPTIONS";
        public const string DefaultHeaders = "Content-Type";

        private readonly ICollection<string> allowOriginWhitelist;
        private readonly string allowedMethods;
        private readonly string allowedHeaders;
        private readonly bool allowCredentials;
        private readonly string exposeHeaders;
        private readonly int? maxAge;
        private readonly string allowedOrigins;

        public CorsFeature(ICollection<string> allowOriginWhitelist, string allowedMethods = DefaultMethods, string allowedHeaders = DefaultHeaders,
            bool allowCredentials = false, string exposeHeaders = null, int? maxAge = null)
        {
            this.allowOriginWhitelist = allowOriginWhitelist;
            this.allowedMethods = allowedMethods;
            this.allowedHeaders = allowedHeaders;
            this.allowCredentials = allowCredentials;
            this.exposeHeaders = exposeHeaders;
            this.maxAge = maxAge;
        }

        public CorsFeature(string allowedOrigins, string allowedMethods = DefaultMethods, string allowedHeaders = DefaultHeaders,
            bool allowCredentials = false, string exposeHeaders = null, int? maxAge = null)
            : this((ICollection<string>)null, allowedMethods, allowedHeaders, allowCredentials, exposeHeaders, maxAge)
        {
            this.allowedOrigins = allowedOrigins;
        }

        public void Register(ServiceStackHost appHost)
        {
            Action<IRequest, IResponse> filter = (req, res) =>
            {
                var origin = req.Headers[HttpHeaders.Origin];
                if (origin != null && allowOriginWhitelist != null && allowOriginWhitelist.Contains(origin))
                {
                    res.AddHeader(HttpHeaders.AllowOrigin, origin);
                }
                if (allowedOrigins != null)
                {
                    res.AddHeader(HttpHeaders.AllowOrigin, allowedOrigins);
                }
                if (allowedMethods != null)
                {
                    res.AddHeader(HttpHeaders.AllowMethods, allowedMethods);
                }
                if (allowedHeaders != null)
                {
                    res.AddHeader(HttpHeaders.AllowHeaders, allowedHeaders);
                }
                if (allowCredentials)
                {
                    res.AddHeader(HttpHeaders.AllowCredentials, "true");
                }
                if (exposeHeaders != null)
                {
                    res.AddHeader(HttpHeaders.ExposeHeaders, exposeHeaders);
                }
                if (maxAge != null)
                {
                    res.AddHeader(HttpHeaders.AccessControlMaxAge, maxAge.Value.ToString());
                }
                if (req.Verb == HttpMethods.Options && allowedOrigins == null)
                {
                    res.EndRequest();
                }
            };
            if (allowedOrigins != null)
            {
                appHost.PreRequestFilters.Insert(0, filter);
            }
            else
            {
                appHost.PreRequestFilters.Add(filter);
            }
        }
    }
}
