// Stands in for the ServiceStack framework (not served): the HTTP request and response as services
// and filters see them. Only the members the device code uses; each host wraps its own server's
// request in them.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace ServiceStack.Web
{
    /// <summary>An HTTP request.</summary>
    public interface IRequest
    {
        /// <summary>The HTTP method, upper case.</summary>
        string Verb { get; }

        /// <summary>The path below the host's base URL, starting with '/'.</summary>
        string PathInfo { get; }

        NameValueCollection Headers { get; }

        NameValueCollection QueryString { get; }

        IDictionary<string, string> Cookies { get; }

        string ContentType { get; }

        Stream InputStream { get; }

        string RemoteIp { get; }

        IResponse Response { get; }

        /// <summary>Per-request values (the session id, the session).</summary>
        Dictionary<string, object> Items { get; }
    }

    /// <summary>An HTTP response.</summary>
    public interface IResponse
    {
        int StatusCode { get; set; }

        string ContentType { get; set; }

        void AddHeader(string name, string value);

        void SetCookie(string name, string value, bool httpOnly);

        /// <summary>Writes the body.</summary>
        void Write(byte[] body);

        /// <summary>Ends the response: nothing more is written and the request goes no further.</summary>
        void EndRequest();

        bool IsClosed { get; }
    }
}
