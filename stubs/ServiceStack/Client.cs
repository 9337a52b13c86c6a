// Stands in for the ServiceStack framework (not served): the JSON service client. It builds the URL
// from the request type's route (path variables from its properties, the other properties in the
// query string) and reads the JSON answer; an error answer is thrown as a WebServiceException. Only
// the members the device code uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace ServiceStack
{
    /// <summary>A client of a host's JSON services.</summary>
    public class JsonServiceClient : IDisposable
    {
        public JsonServiceClient(string baseUri)
        {
            BaseUri = baseUri.TrimEnd('/');
        }

        public string BaseUri { get; }

        /// <summary>Called with each request before it is sent.</summary>
        public Action<HttpWebRequest> RequestFilter { get; set; }

        /// <summary>How long a request may take; the default of HttpWebRequest when null.</summary>
        public TimeSpan? Timeout { get; set; }

        public TResponse Get<TResponse>(IReturn<TResponse> requestDto)
        {
            return Send<TResponse>(HttpMethods.Get, requestDto);
        }

        public Task<TResponse> GetAsync<TResponse>(IReturn<TResponse> requestDto)
        {
            return Task.Run(() => Get(requestDto));
        }

        /// <summary>Sends the request by GET when its type is marked IGet, else by POST with the request as JSON body.</summary>
        public Task<TResponse> SendAsync<TResponse>(object requestDto, CancellationToken token = default(CancellationToken))
        {
            var verb = requestDto is IGet ? HttpMethods.Get : HttpMethods.Post;
            return Task.Run(() => Send<TResponse>(verb, requestDto), token);
        }

        private TResponse Send<TResponse>(string verb, object requestDto)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(BaseUri + ToUrl(verb, requestDto));
            webRequest.Method = verb;
            webRequest.Accept = MimeTypes.Json;
            if (Timeout.HasValue)
            {
                webRequest.Timeout = (int)Timeout.Value.TotalMilliseconds;
            }
            RequestFilter?.Invoke(webRequest);
            if (verb != HttpMethods.Get)
            {
                webRequest.ContentType = MimeTypes.Json;
                using (var writer = new StreamWriter(webRequest.GetRequestStream(), new UTF8Encoding(false)))
                {
                    writer.Write(JsonSerializer.SerializeToString(requestDto, requestDto.GetType()));
                }
            }
            try
            {
                using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    return JsonSerializer.DeserializeFromString<TResponse>(ReadBody(webResponse));
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
            {
                var body = ReadBody(errorResponse);
                ResponseStatus status = null;
                try
                {
                    status = JsonSerializer.DeserializeFromString<ErrorResponse>(body)?.ResponseStatus;
                }
                catch (Exception)
                {
                    // Not a JSON error body.
                }
                throw new WebServiceException(errorResponse.StatusDescription, ex)
                {
                    StatusCode = (int)errorResponse.StatusCode,
                    StatusDescription = errorResponse.StatusDescription,
                    ResponseStatus = status,
                    ResponseBody = body,
                };
            }
        }

        private static string ReadBody(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>The route of the verb whose placeholders the request fills most, then the other properties as query.</summary>
        private static string ToUrl(string verb, object requestDto)
        {
            var type = requestDto.GetType();
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
            var values = properties.ToDictionary(p => p.Name, p => p.GetValue(requestDto, null), StringComparer.OrdinalIgnoreCase);

            string bestPath = null;
            var bestCount = -1;
            foreach (RouteAttribute route in type.GetCustomAttributes(typeof(RouteAttribute), true))
            {
                if (route.Verbs != null && !route.Verbs.ToUpperInvariant().Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Contains(verb))
                {
                    continue;
                }
                var variables = Variables(route.Path);
                if (variables.All(v => values.ContainsKey(v) && values[v] != null) && variables.Count > bestCount)
                {
                    bestPath = route.Path;
                    bestCount = variables.Count;
                }
            }
            if (bestPath == null)
            {
                throw new InvalidOperationException("None of the routes of " + type.Name + " serves " + verb);
            }

            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var variable in Variables(bestPath))
            {
                bestPath = bestPath.Replace("{" + variable + "}", Uri.EscapeDataString(ToText(values[variable])));
                used.Add(variable);
            }
            var query = values.Where(v => v.Value != null && !used.Contains(v.Key))
                .Select(v => Uri.EscapeDataString(v.Key) + "=" + Uri.EscapeDataString(ToText(v.Value)))
                .ToList();
            return query.Count == 0 ? bestPath : bestPath + "?" + string.Join("&", query);
        }

        private static List<string> Variables(string path)
        {
            return path.Split('/').Where(s => s.StartsWith("{") && s.EndsWith("}")).Select(s => s.Substring(1, s.Length - 2)).ToList();
        }

        private static string ToText(object value)
        {
            return value as string ?? TypeSerializer.SerializeToString(value, value.GetType());
        }

        public void Dispose()
        {
        }
    }

    /// <summary>An error answer of a service.</summary>
    public class WebServiceException : Exception, IHasStatusCode
    {
        public WebServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public int StatusCode { get; set; }

        public string StatusDescription { get; set; }

        public ResponseStatus ResponseStatus { get; set; }

        public string ResponseBody { get; set; }

        public string ErrorCode
        {
            get { return ResponseStatus?.ErrorCode; }
        }

        public string ErrorMessage
        {
            get { return ResponseStatus?.Message; }
        }
    }
}
