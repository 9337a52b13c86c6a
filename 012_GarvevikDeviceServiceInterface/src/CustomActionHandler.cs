/*
 * Wraps a delegate as both a ServiceStack and an ASP.NET HTTP handler, so a request can be
 * answered by custom code without service routing, as the OPTIONS handling does.
 */
using System;
using System.Web;

using ServiceStack.WebHost.Endpoints.Support;
using ServiceStack.WebHost.Endpoints.Extensions;
using ServiceStack.ServiceHost;


namespace Garvevik.Device.ServiceInterface
{
    /// <summary>
    /// Handles requests with specified action. Allows overriding the Request Binding logic.
    /// </summary>
    public class CustomActionHandler
        : IServiceStackHttpHandler, IHttpHandler
    {
        public Action<IHttpRequest, IHttpResponse> Action { get; set; }

        public CustomActionHandler(Action<IHttpRequest, IHttpResponse> action)
        {
            // A null action is refused at construction, so ProcessRequest can call it without
            // checking.
            if (action == null)
                throw new Exception("Action was not supplied to ActionHandler");

            this.Action = action;
        }

        public void ProcessRequest(IHttpRequest httpReq, IHttpResponse httpRes, string operationName)
        {
            Action(httpReq, httpRes);
        }

        public void ProcessRequest(HttpContext context)
        {
            // Adapts the ASP.NET context to ServiceStack request and response wrappers, using the
            // class name as the operation name.
            ProcessRequest(context.Request.ToRequest(this.GetType().Name), context.Response.ToResponse(), this.GetType().Name);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
