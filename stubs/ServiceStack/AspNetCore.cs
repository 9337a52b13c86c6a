// Stands in for the ServiceStack framework (not served): the ASP.NET Core host. UseServiceStack
// initialises the AppHostBase and adds it to the request pipeline: a request that matches one of
// its routes is answered by ServiceStackHost.ProcessRequest, any other goes on to the next
// middleware. NetCoreAppSettings reads the settings from the application's IConfiguration. Only
// the members the device code uses (.NET only).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using ServiceStack.Configuration;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>An application host inside ASP.NET Core.</summary>
    public abstract class AppHostBase : ServiceStackHost
    {
        protected AppHostBase(string serviceName, params Assembly[] assembliesWithServices)
            : base(serviceName, assembliesWithServices)
        {
        }
    }

    public static class NetCoreAppHostExtensions
    {
        /// <summary>Initialises the host and serves its routes from the application's pipeline.</summary>
        public static IApplicationBuilder UseServiceStack(this IApplicationBuilder app, AppHostBase appHost)
        {
            appHost.Init();
            app.Use(async (context, next) =>
            {
                Dictionary<string, string> variables;
                var pathInfo = context.Request.Path.HasValue ? context.Request.Path.Value : "/";
                if (appHost.ServiceController.Match(context.Request.Method.ToUpperInvariant(), pathInfo, out variables) == null)
                {
                    await next();
                    return;
                }

                // The services are synchronous: the body is buffered so that it can be read without async I/O.
                var body = new MemoryStream();
                await context.Request.Body.CopyToAsync(body);
                body.Position = 0;
                var request = new NetCoreRequest(context, body);
                await Task.Run(() => appHost.ProcessRequest(request, request.Response));
                await ((NetCoreResponse)request.Response).FlushAsync();
            });
            return app;
        }
    }

    internal class NetCoreRequest : IRequest
    {
        private readonly HttpContext context;
        private readonly Stream body;

        public NetCoreRequest(HttpContext context, Stream body)
        {
            this.context = context;
            this.body = body;
            Response = new NetCoreResponse(context.Response);
            Headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            foreach (var header in context.Request.Headers)
            {
                Headers.Add(header.Key, header.Value.ToString());
            }
            QueryString = new NameValueCollection();
            foreach (var query in context.Request.Query)
            {
                QueryString.Add(query.Key, query.Value.ToString());
            }
            Cookies = new Dictionary<string, string>();
            foreach (var cookie in context.Request.Cookies)
            {
                Cookies[cookie.Key] = cookie.Value;
            }
            Items = new Dictionary<string, object>();
        }

        public string Verb { get { return context.Request.Method.ToUpperInvariant(); } }

        public string PathInfo { get { return context.Request.Path.HasValue ? context.Request.Path.Value : "/"; } }

        public NameValueCollection Headers { get; }

        public NameValueCollection QueryString { get; }

        public IDictionary<string, string> Cookies { get; }

        public string ContentType { get { return context.Request.ContentType; } }

        public Stream InputStream { get { return body.Length > 0 ? body : null; } }

        public string RemoteIp { get { return context.Connection.RemoteIpAddress?.ToString(); } }

        public IResponse Response { get; }

        public Dictionary<string, object> Items { get; }
    }

    /// <summary>Keeps the answer until the service is done, then writes it to ASP.NET Core's response.</summary>
    internal class NetCoreResponse : IResponse
    {
        private readonly HttpResponse response;
        private byte[] body;

        public NetCoreResponse(HttpResponse response)
        {
            this.response = response;
        }

        public int StatusCode
        {
            get { return response.StatusCode; }
            set { response.StatusCode = value; }
        }

        public string ContentType
        {
            get { return response.ContentType; }
            set { response.ContentType = value; }
        }

        public bool IsClosed { get; private set; }

        public void AddHeader(string name, string value)
        {
            response.Headers.Append(name, value);
        }

        public void SetCookie(string name, string value, bool httpOnly)
        {
            response.Cookies.Append(name, value, new CookieOptions { Path = "/", HttpOnly = httpOnly });
        }

        public void Write(byte[] body)
        {
            this.body = body;
        }

        public void EndRequest()
        {
            IsClosed = true;
        }

        public async Task FlushAsync()
        {
            if (body != null)
            {
                response.ContentLength = body.Length;
                await response.Body.WriteAsync(body, 0, body.Length);
            }
        }
    }
}

namespace ServiceStack
{
    /// <summary>The settings of an ASP.NET Core application's IConfiguration ("section:key" names).</summary>
    public class NetCoreAppSettings : AppSettingsBase
    {
        public NetCoreAppSettings(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        protected override string GetSourceString(string name)
        {
            return Configuration[name];
        }
    }
}
