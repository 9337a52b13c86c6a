// Stands in for the ServiceStack framework (not served): the application host and its request
// dispatch. The host finds the services of its assemblies, takes the routes of their request types,
// and answers a request by running the pre-request filters, matching the route (path templates with
// {Var} placeholders), binding the request type from the path, the query string and the body,
// running the filter attributes and the service method of the verb (or Any), and writing the result
// as JSON (or in the content type of a format plugin that the request accepts); an error is
// answered with its HTTP status and a ResponseStatus. Each kind of host (the HttpListener self host
// here) wraps its server's requests in IRequest/IResponse and calls ProcessRequest. Only the
// members the device code uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Funq;
using ServiceStack.Caching;
using ServiceStack.Host;
using ServiceStack.Text;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>A feature added to a host; registered once the host is configured.</summary>
    public interface IPlugin
    {
        void Register(ServiceStackHost appHost);
    }

    /// <summary>The base of every application host.</summary>
    public abstract partial class ServiceStackHost : IDisposable
    {
        internal const string AppHostItem = "__apphost";

        private readonly Assembly[] serviceAssemblies;

        protected ServiceStackHost(string serviceName, params Assembly[] assembliesWithServices)
        {
            ServiceName = serviceName;
            serviceAssemblies = assembliesWithServices ?? new Assembly[0];
            Container = new Container();
            Plugins = new List<IPlugin>();
            PreRequestFilters = new List<Action<IRequest, IResponse>>();
            ServiceController = new ServiceController();
        }

        public string ServiceName { get; }

        public Container Container { get; }

        public List<IPlugin> Plugins { get; set; }

        /// <summary>Run first, in order, for every request; a filter may end the request.</summary>
        public List<Action<IRequest, IResponse>> PreRequestFilters { get; set; }

        public ServiceController ServiceController { get; }

        public abstract void Configure(Container container);

        /// <summary>Registers the services, configures the host and registers its plugins.</summary>
        public virtual ServiceStackHost Init()
        {
            foreach (var assembly in serviceAssemblies)
            {
                foreach (var type in assembly.GetTypes().Where(t => typeof(IService).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
                {
                    ServiceController.RegisterService(type);
                }
            }

            Configure(Container);

            for (var i = 0; i < Plugins.Count; i++)
            {
                Plugins[i].Register(this);
            }

            if (!Container.Exists<ICacheClient>())
            {
                Container.Register<ICacheClient>(new MemoryCacheClient());
            }

            return this;
        }

        public virtual ServiceStackHost Start(string urlBase)
        {
            throw new NotImplementedException("Start(listeningAtUrlBase) is not supported by this AppHost");
        }

        /// <summary>Serves the service at the given paths, for all verbs its methods take.</summary>
        public void RegisterService(Type serviceType, params string[] atRestPaths)
        {
            foreach (var requestType in ServiceController.RegisterService(serviceType))
            {
                foreach (var path in atRestPaths)
                {
                    ServiceController.AddRoute(requestType, path, null);
                }
            }
        }

        public T GetPlugin<T>() where T : class, IPlugin
        {
            return Plugins.OfType<T>().FirstOrDefault();
        }

        public T TryResolve<T>()
        {
            return Container.TryResolve<T>();
        }

        /// <summary>Answers one request.</summary>
        public virtual void ProcessRequest(IRequest request, IResponse response)
        {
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

                Dictionary<string, string> pathVariables;
                var restPath = ServiceController.Match(request.Verb, request.PathInfo, out pathVariables);
                if (restPath == null)
                {
                    throw HttpError.NotFound(string.Format("Handler for Request not found: {0} {1}", request.Verb, request.PathInfo));
                }

                var requestDto = RequestBinder.Bind(restPath.RequestType, request, pathVariables);
                var result = ServiceController.Execute(requestDto, request, response, Container);
                if (response.IsClosed)
                {
                    return;
                }

                if (result == null)
                {
                    response.StatusCode = 204;
                }
                else if (!WriteResult(request, response, result))
                {
                    WriteJson(response, 200, result, request.Items.ContainsKey(CompressResponseAttribute.GzipItem));
                }
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                // A task's single failure is answered as itself.
                while (ex is AggregateException aggregate && aggregate.InnerExceptions.Count == 1)
                {
                    ex = aggregate.InnerException;
                }
                if (!response.IsClosed)
                {
                    var status = ex.ToResponseStatus();
                    if (Config.DebugMode)
                    {
                        status.StackTrace = ex.ToString();
                    }
                    WriteJson(response, ex.ToStatusCode(), new ErrorResponse { ResponseStatus = status });
                }
            }
            finally
            {
                response.EndRequest();
            }
        }

        /// <summary>Writes a result in a format other than JSON that the request accepts (a format plugin's); false when there is none.</summary>
        protected virtual bool WriteResult(IRequest request, IResponse response, object result)
        {
            return false;
        }

        /// <summary>Reads a request body of a content type other than JSON and form values (a format plugin's); null when there is no reader for it.</summary>
        public virtual Func<Type, Stream, object> GetBodyReader(string contentType)
        {
            return null;
        }

        private static void WriteJson(IResponse response, int statusCode, object body, bool gzip = false)
        {
            response.StatusCode = statusCode;
            response.ContentType = MimeTypes.Json + "; charset=utf-8";
            var bytes = Encoding.UTF8.GetBytes(JsonSerializer.SerializeToString(body, body.GetType()));
            if (gzip)
            {
                response.AddHeader(HttpHeaders.ContentEncoding, "gzip");
                bytes = CompressResponseAttribute.Gzip(bytes);
            }
            response.Write(bytes);
        }

        public virtual void Dispose()
        {
            Container.Dispose();
        }
    }

    /// <summary>What filters and services reach through the request.</summary>
    public static class RequestExtensions
    {
        public static ServiceStackHost GetAppHost(this IRequest request)
        {
            object appHost;
            return request.Items.TryGetValue(ServiceStackHost.AppHostItem, out appHost) ? (ServiceStackHost)appHost : null;
        }

        public static T TryResolve<T>(this IRequest request)
        {
            var appHost = request.GetAppHost();
            return appHost == null ? default(T) : appHost.Container.TryResolve<T>();
        }
    }

    /// <summary>Runs the filter before the service method; it may end the request.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public abstract class RequestFilterAttribute : Attribute
    {
        public int Priority { get; set; }

        public abstract void Execute(IRequest req, IResponse res, object requestDto);
    }
}

namespace ServiceStack.Host
{
    /// <summary>A route: a path template with {Var} placeholders, for a request type and some verbs.</summary>
    public class RestPath
    {
        private readonly string[] segments;
        private readonly HashSet<string> verbs;

        public RestPath(Type requestType, string path, string verbs)
        {
            RequestType = requestType;
            Path = path;
            segments = path.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            this.verbs = string.IsNullOrEmpty(verbs)
                ? null
                : new HashSet<string>(verbs.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.ToUpperInvariant()));
        }

        public Type RequestType { get; }

        public string Path { get; }

        /// <summary>Literal segments count more than placeholders, so the more specific route wins.</summary>
        public int Score
        {
            get { return segments.Count(s => !IsVariable(s)) * 10 + segments.Length + (verbs == null ? 0 : 1); }
        }

        public bool TryMatch(string verb, string[] pathSegments, out Dictionary<string, string> variables)
        {
            variables = null;
            if ((verbs != null && !verbs.Contains(verb)) || pathSegments.Length != segments.Length)
            {
                return false;
            }

            var found = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < segments.Length; i++)
            {
                if (IsVariable(segments[i]))
                {
                    found[segments[i].Substring(1, segments[i].Length - 2)] = Uri.UnescapeDataString(pathSegments[i]);
                }
                else if (!string.Equals(segments[i], pathSegments[i], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            variables = found;
            return true;
        }

        private static bool IsVariable(string segment)
        {
            return segment.StartsWith("{") && segment.EndsWith("}");
        }
    }

    /// <summary>The route table and the service methods by request type and verb.</summary>
    public class ServiceController
    {
        private static readonly string[] Verbs = { "GET", "POST", "PUT", "DELETE", "PATCH", "OPTIONS", "ANY" };

        private static readonly HashSet<Type> RuntimeTypes = new HashSet<Type>();

        private readonly List<RestPath> restPaths = new List<RestPath>();
        private readonly Dictionary<Type, Type> serviceByRequestType = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodsByRequestType = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        public IEnumerable<RestPath> RestPaths
        {
            get { return restPaths; }
        }

        /// <summary>Registers the verb methods of a service and the routes of their request types; returns the request types.</summary>
        public List<Type> RegisterService(Type serviceType)
        {
            var requestTypes = new List<Type>();
            foreach (var method in serviceType.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                var verb = method.Name.ToUpperInvariant();
                var parameters = method.GetParameters();
                if (!Verbs.Contains(verb) || parameters.Length != 1)
                {
                    continue;
                }

                var requestType = parameters[0].ParameterType;
                AllowRuntimeType(requestType);
                AllowRuntimeType(method.ReturnType);
                Dictionary<string, MethodInfo> methods;
                if (!methodsByRequestType.TryGetValue(requestType, out methods))
                {
                    foreach (var returnType in requestType.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IReturn<>)))
                    {
                        AllowRuntimeType(returnType.GetGenericArguments()[0]);
                    }
                    methods = new Dictionary<string, MethodInfo>();
                    methodsByRequestType[requestType] = methods;
                    serviceByRequestType[requestType] = serviceType;
                    requestTypes.Add(requestType);
                    foreach (RouteAttribute route in requestType.GetCustomAttributes(typeof(RouteAttribute), true))
                    {
                        AddRoute(requestType, route.Path, route.Verbs);
                    }
                }
                methods[verb] = method;
            }
            return requestTypes;
        }

        /// <summary>The request and response types of services may be named by "__type" in the JSON ServiceStack.Text reads.</summary>
        private static void AllowRuntimeType(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                type = type.GetGenericArguments()[0];
            }
            if (type != typeof(object) && type != typeof(void) && type != typeof(Task))
            {
                lock (RuntimeTypes)
                {
                    if (RuntimeTypes.Count == 0)
                    {
                        var previous = JsConfig.AllowRuntimeType;
                        JsConfig.AllowRuntimeType = t => IsRuntimeType(t) || (previous != null && previous(t));
                    }
                    RuntimeTypes.Add(type);
                }
            }
        }

        private static bool IsRuntimeType(Type type)
        {
            lock (RuntimeTypes)
            {
                return RuntimeTypes.Contains(type);
            }
        }

        public void AddRoute(Type requestType, string path, string verbs)
        {
            restPaths.Add(new RestPath(requestType, path, verbs));
        }

        public RestPath Match(string verb, string pathInfo, out Dictionary<string, string> variables)
        {
            variables = null;
            var pathSegments = (pathInfo ?? "/").Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            RestPath best = null;
            foreach (var restPath in restPaths)
            {
                Dictionary<string, string> found;
                if ((best == null || restPath.Score > best.Score) && restPath.TryMatch(verb, pathSegments, out found))
                {
                    best = restPath;
                    variables = found;
                }
            }
            return best;
        }

        /// <summary>Runs the filter attributes and the service method of the request's verb.</summary>
        public object Execute(object requestDto, IRequest request, IResponse response, Container container)
        {
            var requestType = requestDto.GetType();
            var serviceType = serviceByRequestType[requestType];
            var methods = methodsByRequestType[requestType];
            MethodInfo method;
            if (!methods.TryGetValue(request.Verb, out method) && !methods.TryGetValue("ANY", out method))
            {
                throw new NotImplementedException(string.Format("Could not find method named {0}({1}) or Any({1}) on Service {2}",
                    request.Verb, requestType.Name, serviceType.Name));
            }

            var filters = serviceType.GetCustomAttributes(typeof(RequestFilterAttribute), true)
                .Concat(method.GetCustomAttributes(typeof(RequestFilterAttribute), true))
                .Cast<RequestFilterAttribute>()
                .OrderBy(f => f.Priority);
            foreach (var filter in filters)
            {
                filter.Execute(request, response, requestDto);
                if (response.IsClosed)
                {
                    return null;
                }
            }

            var service = Activator.CreateInstance(serviceType);
            try
            {
                container.AutoWire(service);
                var requiresRequest = service as IRequiresRequest;
                if (requiresRequest != null)
                {
                    requiresRequest.Request = request;
                }

                var result = method.Invoke(service, new[] { requestDto });
                var task = result as Task;
                if (task != null)
                {
                    task.GetAwaiter().GetResult();
                    var resultProperty = task.GetType().GetProperty("Result");
                    result = resultProperty != null && task.GetType().IsGenericType ? resultProperty.GetValue(task, null) : null;
                }
                return result;
            }
            finally
            {
                (service as IDisposable)?.Dispose();
            }
        }
    }

    /// <summary>Makes the request type from the JSON body, the form or query values and the path variables.</summary>
    public static class RequestBinder
    {
        public static object Bind(Type requestType, IRequest request, Dictionary<string, string> pathVariables)
        {
            var bodyReader = request.GetAppHost()?.GetBodyReader(request.ContentType);
            var body = string.Empty;
            if (request.InputStream != null && bodyReader == null)
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
            }

            var contentType = request.ContentType ?? string.Empty;
            var isForm = contentType.StartsWith(MimeTypes.FormUrlEncoded, StringComparison.OrdinalIgnoreCase);
            var requestDto = bodyReader != null && request.InputStream != null
                ? bodyReader(requestType, request.InputStream)
                : !isForm && !string.IsNullOrWhiteSpace(body)
                ? JsonSerializer.DeserializeFromString(body, requestType)
                : Activator.CreateInstance(requestType);
            if (requestDto == null)
            {
                throw new ArgumentException("The request body is not a JSON " + requestType.Name);
            }

            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in request.QueryString)
            {
                if (key != null)
                {
                    values[key] = request.QueryString[key];
                }
            }
            if (isForm)
            {
                foreach (var pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = pair.Split(new[] { '=' }, 2);
                    values[Decode(parts[0])] = parts.Length > 1 ? Decode(parts[1]) : string.Empty;
                }
            }
            foreach (var variable in pathVariables)
            {
                values[variable.Key] = variable.Value;
            }

            foreach (var value in values)
            {
                var property = requestType.GetProperty(value.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null || !property.CanWrite)
                {
                    continue;
                }
                try
                {
                    property.SetValue(requestDto, property.PropertyType == typeof(string)
                        ? value.Value
                        : TypeSerializer.DeserializeFromString(value.Value, property.PropertyType), null);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(string.Format("Invalid value for {0}: {1}", property.Name, ex.Message), property.Name, ex);
                }
            }
            return requestDto;
        }

        private static string Decode(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }
    }
}
