// Stands in for the ServiceStack framework (not served): the self host on System.Net.HttpListener.
// Each request is answered on the thread pool by ServiceStackHost.ProcessRequest. Only the members
// the device code uses.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>An application host that serves HTTP itself.</summary>
    public abstract class AppSelfHostBase : ServiceStackHost
    {
        private System.Net.HttpListener listener;
        private string basePath = "/";

        protected AppSelfHostBase(string serviceName, params System.Reflection.Assembly[] assembliesWithServices)
            : base(serviceName, assembliesWithServices)
        {
        }

        /// <summary>Listens at the URL base (e.g. http://127.0.0.1:8081/) and returns.</summary>
        public override ServiceStackHost Start(string urlBase)
        {
            basePath = new Uri(urlBase.Replace("*", "localhost").Replace("+", "localhost")).AbsolutePath;
            listener = new System.Net.HttpListener();
            listener.Prefixes.Add(urlBase);
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = ServiceName + " listener" }.Start(listener);
            return this;
        }

        private void Listen(object state)
        {
            var httpListener = (System.Net.HttpListener)state;
            while (httpListener.IsListening)
            {
                System.Net.HttpListenerContext context;
                try
                {
                    context = httpListener.GetContext();
                }
                catch (Exception)
                {
                    // Stopped.
                    return;
                }
                ThreadPool.QueueUserWorkItem(c =>
                {
                    var listenerContext = (System.Net.HttpListenerContext)c;
                    try
                    {
                        // Mono's listener answers a POST or PUT without Content-Length (411) itself
                        // and closes the response: such a request is not served.
                        listenerContext.Response.StatusCode = 200;
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                    var request = new ListenerRequest(listenerContext, basePath);
                    try
                    {
                        ProcessRequest(request, request.Response);
                    }
                    catch (Exception)
                    {
                        // The client went away while its answer was written.
                    }
                }, context);
            }
        }

        public override void Dispose()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
            base.Dispose();
        }
    }

    internal class ListenerRequest : IRequest
    {
        private readonly System.Net.HttpListenerRequest request;

        public ListenerRequest(System.Net.HttpListenerContext context, string basePath)
        {
            request = context.Request;
            Response = new ListenerResponse(context.Response);
            var path = request.Url.AbsolutePath;
            PathInfo = path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? "/" + path.Substring(basePath.Length).TrimStart('/') : path;
            Cookies = new Dictionary<string, string>();
            foreach (var cookie in (request.Headers["Cookie"] ?? string.Empty).Split(';'))
            {
                var parts = cookie.Split(new[] { '=' }, 2);
                if (parts.Length == 2)
                {
                    Cookies[parts[0].Trim()] = parts[1].Trim();
                }
            }
            Items = new Dictionary<string, object>();
        }

        public string Verb { get { return request.HttpMethod.ToUpperInvariant(); } }

        public string PathInfo { get; }

        public NameValueCollection Headers { get { return request.Headers; } }

        public NameValueCollection QueryString { get { return request.QueryString; } }

        public IDictionary<string, string> Cookies { get; }

        public string ContentType { get { return request.ContentType; } }

        public Stream InputStream { get { return request.HasEntityBody ? request.InputStream : null; } }

        public string RemoteIp { get { return request.RemoteEndPoint?.Address.ToString(); } }

        public IResponse Response { get; }

        public Dictionary<string, object> Items { get; }
    }

    internal class ListenerResponse : IResponse
    {
        private readonly System.Net.HttpListenerResponse response;

        public ListenerResponse(System.Net.HttpListenerResponse response)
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
            response.AddHeader(name, value);
        }

        public void SetCookie(string name, string value, bool httpOnly)
        {
            response.AppendHeader("Set-Cookie", name + "=" + value + "; path=/" + (httpOnly ? "; HttpOnly" : string.Empty));
        }

        public void Write(byte[] body)
        {
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        public void EndRequest()
        {
            if (IsClosed)
            {
                return;
            }
            IsClosed = true;
            try
            {
                response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }
    }
}
