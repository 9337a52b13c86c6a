// Stands in for the ServiceStack framework (not served), its v3 API: the HttpListener hosts of
// namespaces ServiceStack.WebHost.Endpoints(.Support), over the self host and the dispatch core of
// the stand-in (SelfHost.cs, Host.cs). A v3 host has a route table (Routes.Add), raw handlers that
// answer a request by themselves after the pre-request filters, formats besides JSON (a request body
// of a registered content type is read by it, an answer is written in the first registered content
// type of the Accept header), v3 plugins, the v3 cache and user repository of its container serving
// the sessions and logins of the core, and JSON request members of a derived type. Only the members
// the device code uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ServiceStack.ServiceHost;
using ServiceStack.Text;
using ServiceStack.Web;
using ServiceStack.WebHost.Endpoints.Support;

namespace ServiceStack.WebHost.Endpoints
{
    /// <summary>A v3 feature added to a host; registered once the host is configured.</summary>
    public interface IPlugin
    {
        void Register(IAppHost appHost);
    }

    /// <summary>What a v3 plugin reaches of its host.</summary>
    public interface IAppHost
    {
        IContentTypeFilter ContentTypeFilters { get; }
    }

    /// <summary>The plugins of a v3 host: the core's and the v3 ones.</summary>
    public class PluginList : List<ServiceStack.IPlugin>
    {
        public void Add(IPlugin plugin)
        {
            base.Add(new PluginAdapter(plugin));
        }

        private class PluginAdapter : ServiceStack.IPlugin
        {
            private readonly IPlugin plugin;

            public PluginAdapter(IPlugin plugin)
            {
                this.plugin = plugin;
            }

            public void Register(ServiceStackHost appHost)
            {
                plugin.Register((IAppHost)appHost);
            }
        }
    }

    /// <summary>The settings of a v3 host.</summary>
    public class EndpointHostConfig : HostConfig
    {
        public EndpointHostConfig()
        {
            RawHttpHandlers = new List<Func<IHttpRequest, IServiceStackHttpHandler>>();
        }

        /// <summary>Asked in order for each request; the first handler given answers it.</summary>
        public List<Func<IHttpRequest, IServiceStackHttpHandler>> RawHttpHandlers { get; private set; }
    }

    /// <summary>A v3 HttpListener host whose requests run on a pool of the given size.</summary>
    public abstract class AppHostHttpListenerLongRunningBase : HttpListenerBase
    {
        private readonly int poolSize;

        protected AppHostHttpListenerLongRunningBase(string serviceName, int poolSize, params Assembly[] assembliesWithServices)
            : base(serviceName, assembliesWithServices)
        {
            this.poolSize = poolSize;
        }

        /// <summary>Listens at the URL base; up to the pool size of requests are served at once without waiting for the thread pool to grow.</summary>
        public override ServiceStackHost Start(string urlBase)
        {
            int workerThreads, completionPortThreads;
            ThreadPool.GetMinThreads(out workerThreads, out completionPortThreads);
            ThreadPool.SetMinThreads(Math.Max(workerThreads, poolSize), completionPortThreads);
            return base.Start(urlBase);
        }
    }

    internal class ContentTypeFilters : IContentTypeFilter
    {
        private readonly Dictionary<string, StreamSerializerDelegate> serializers = new Dictionary<string, StreamSerializerDelegate>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, StreamDeserializerDelegate> deserializers = new Dictionary<string, StreamDeserializerDelegate>(StringComparer.OrdinalIgnoreCase);

        public void Register(string contentType, StreamSerializerDelegate streamSerializer, StreamDeserializerDelegate streamDeserializer)
        {
            serializers[contentType] = streamSerializer;
            deserializers[contentType] = streamDeserializer;
        }

        /// <summary>The deserializer of a content type (its parameters aside), or null.</summary>
        public StreamDeserializerDelegate GetDeserializer(string contentType)
        {
            StreamDeserializerDelegate deserializer;
            return contentType != null && deserializers.TryGetValue(MediaType(contentType), out deserializer) ? deserializer : null;
        }

        /// <summary>The first registered content type that an Accept header lists, or null.</summary>
        public string GetAccepted(string accept, out StreamSerializerDelegate serializer)
        {
            serializer = null;
            foreach (var mediaType in (accept ?? string.Empty).Split(',').Select(MediaType))
            {
                if (serializers.TryGetValue(mediaType, out serializer))
                {
                    return mediaType;
                }
            }
            return null;
        }

        private static string MediaType(string contentType)
        {
            return contentType.Split(';')[0].Trim();
        }
    }
}

namespace ServiceStack.WebHost.Endpoints.Support
{
    /// <summary>A v3 host that serves HTTP itself, on HttpListener.</summary>
    public abstract class HttpListenerBase : AppSelfHostBase, IAppHost
    {
        private readonly ContentTypeFilters contentTypeFilters = new ContentTypeFilters();

        protected HttpListenerBase(string serviceName, params Assembly[] assembliesWithServices)
            : base(serviceName, assembliesWithServices)
        {
            Instance = this;
            Routes = new ServiceRoutes(ServiceController);
            Plugins = new PluginList();
            base.Plugins = Plugins;
            Config = new EndpointHostConfig();
            base.Config = Config;
        }

        /// <summary>The host of this process, once made.</summary>
        public static HttpListenerBase Instance { get; private set; }

        public IServiceRoutes Routes { get; private set; }

        public new PluginList Plugins { get; private set; }

        public new EndpointHostConfig Config { get; private set; }

        public IContentTypeFilter ContentTypeFilters
        {
            get { return contentTypeFilters; }
        }

        public override ServiceStackHost Init()
        {
            base.Init();

            // The v3 cache and user repository that Configure registered keep the sessions and the
            // users of the core's login.
            var cacheClient = Container.TryResolve<CacheAccess.ICacheClient>();
            if (cacheClient != null)
            {
                Container.Register<Caching.ICacheClient>(cacheClient);
            }
            var userAuthRepository = Container.TryResolve<ServiceInterface.Auth.IUserAuthRepository>();
            if (userAuthRepository != null)
            {
                Container.Register<Auth.IUserAuthRepository>(userAuthRepository);
            }

            // As v3's JSON did, a member of a request may be given ("__type") as a type derived
            // from the one it is declared with.
            var memberTypes = new HashSet<Type>(ServiceController.RestPaths
                .SelectMany(p => p.RequestType.GetProperties())
                .Select(p => p.PropertyType)
                .Where(t => t.IsClass && t != typeof(object) && t != typeof(string)));
            var previous = JsConfig.AllowRuntimeType;
            JsConfig.AllowRuntimeType = t => memberTypes.Any(m => m.IsAssignableFrom(t)) || (previous != null && previous(t));
            return this;
        }

        public override void ProcessRequest(IRequest request, IResponse response)
        {
            var httpReq = new HttpRequestWrapper(request);
            var handler = Config.RawHttpHandlers.Select(h => h(httpReq)).FirstOrDefault(h => h != null);
            if (handler == null)
            {
                base.ProcessRequest(request, response);
                return;
            }

            request.Items[AppHostItem] = this;
            try
            {
                foreach (var filter in PreRequestFilters)
                {
                    filter(request, response);
                    if (response.IsClosed)
                    {
                        return;
                    }
                }
                handler.ProcessRequest(httpReq, new HttpResponseWrapper(response), request.PathInfo);
            }
            catch (Exception ex)
            {
                if (!response.IsClosed)
                {
                    response.StatusCode = ex.ToStatusCode();
                }
            }
            finally
            {
                response.EndRequest();
            }
        }

        protected override bool WriteResult(IRequest request, IResponse response, object result)
        {
            StreamSerializerDelegate serializer;
            var contentType = contentTypeFilters.GetAccepted(request.Headers[HttpHeaders.Accept], out serializer);
            if (contentType == null)
            {
                return false;
            }

            using (var stream = new MemoryStream())
            {
                serializer(new HttpRequestWrapper(request), result, stream);
                response.StatusCode = 200;
                response.ContentType = contentType;
                response.Write(stream.ToArray());
            }
            return true;
        }

        public override Func<Type, Stream, object> GetBodyReader(string contentType)
        {
            var deserializer = contentTypeFilters.GetDeserializer(contentType);
            return deserializer == null ? null : new Func<Type, Stream, object>((type, stream) => deserializer(type, stream));
        }
    }
}

namespace ServiceStack.WebHost.Endpoints.Extensions
{
    /// <summary>
    /// The request and response of an ASP.NET host (System.Web.HttpRequest and HttpResponse, read
    /// by their members' names, since the stand-in is built without System.Web) as a raw handler
    /// sees them.
    /// </summary>
    public static class HttpRequestExtensions
    {
        public static IHttpRequest ToRequest(this object aspNetRequest, string operationName)
        {
            return new AspNetRequest(aspNetRequest);
        }

        public static IHttpResponse ToResponse(this object aspNetResponse)
        {
            return new AspNetResponse(aspNetResponse);
        }

        private class AspNetRequest : IHttpRequest
        {
            private readonly object request;

            public AspNetRequest(object request)
            {
                this.request = request;
            }

            public string HttpMethod
            {
                get { return (string)request.GetType().GetProperty("HttpMethod").GetValue(request, null); }
            }

            public System.Collections.Specialized.NameValueCollection Headers
            {
                get { return (System.Collections.Specialized.NameValueCollection)request.GetType().GetProperty("Headers").GetValue(request, null); }
            }
        }

        private class AspNetResponse : IHttpResponse
        {
            private readonly object response;

            public AspNetResponse(object response)
            {
                this.response = response;
            }

            public void AddHeader(string name, string value)
            {
                response.GetType().GetMethod("AddHeader", new[] { typeof(string), typeof(string) }).Invoke(response, new object[] { name, value });
            }

            public void EndRequest()
            {
                response.GetType().GetMethod("Close", Type.EmptyTypes).Invoke(response, null);
            }
        }
    }
}
