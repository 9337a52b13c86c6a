// Stands in for the ServiceStack framework (not served), its v3 API: the request, response, route
// and format interfaces of namespace ServiceStack.ServiceHost, over the dispatch core of the stand-in
// (Host.cs). Only the members the device code uses.
using System;
using System.Collections.Specialized;
using System.IO;
using ServiceStack.Host;
using ServiceStack.Web;

namespace ServiceStack.ServiceHost
{
    /// <summary>Marks a request type that has a response.</summary>
    public interface IReturn : ServiceStack.IReturn
    {
    }

    /// <summary>Marks a request type with the type of its response.</summary>
    public interface IReturn<T> : IReturn, ServiceStack.IReturn<T>
    {
    }

    /// <summary>An HTTP request, as raw handlers see it.</summary>
    public interface IHttpRequest
    {
        string HttpMethod { get; }

        NameValueCollection Headers { get; }
    }

    /// <summary>An HTTP response, as raw handlers see it.</summary>
    public interface IHttpResponse
    {
        void AddHeader(string name, string value);

        /// <summary>Ends the response: nothing more is written and the request goes no further.</summary>
        void EndRequest();
    }

    /// <summary>A handler that answers a request by itself, without a route or a service.</summary>
    public interface IServiceStackHttpHandler
    {
        void ProcessRequest(IHttpRequest httpReq, IHttpResponse httpRes, string operationName);
    }

    /// <summary>The route table of a host.</summary>
    public interface IServiceRoutes
    {
        /// <summary>Serves the request type at the path (with {Var} placeholders) for the verbs (comma separated).</summary>
        IServiceRoutes Add<TRequest>(string restPath, string verbs);
    }

    /// <summary>The request a format serializer writes the answer of.</summary>
    public interface IRequestContext
    {
    }

    public delegate void StreamSerializerDelegate(IRequestContext requestContext, object dto, Stream outputStream);

    public delegate object StreamDeserializerDelegate(Type type, Stream fromStream);

    /// <summary>The formats of a host besides JSON, by content type.</summary>
    public interface IContentTypeFilter
    {
        void Register(string contentType, StreamSerializerDelegate streamSerializer, StreamDeserializerDelegate streamDeserializer);
    }

    internal class ServiceRoutes : IServiceRoutes
    {
        private readonly ServiceController serviceController;

        public ServiceRoutes(ServiceController serviceController)
        {
            this.serviceController = serviceController;
        }

        public IServiceRoutes Add<TRequest>(string restPath, string verbs)
        {
            serviceController.AddRoute(typeof(TRequest), restPath, verbs);
            return this;
        }
    }

    internal class HttpRequestWrapper : IHttpRequest, IRequestContext
    {
        private readonly IRequest request;

        public HttpRequestWrapper(IRequest request)
        {
            this.request = request;
        }

        public string HttpMethod
        {
            get { return request.Verb; }
        }

        public NameValueCollection Headers
        {
            get { return request.Headers; }
        }
    }

    internal class HttpResponseWrapper : IHttpResponse
    {
        private readonly IResponse response;

        public HttpResponseWrapper(IResponse response)
        {
            this.response = response;
        }

        public void AddHeader(string name, string value)
        {
            response.AddHeader(name, value);
        }

        public void EndRequest()
        {
            response.EndRequest();
        }
    }
}
