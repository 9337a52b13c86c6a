// Stands in for the ServiceStack framework (not served): the errors services throw and the body
// the host answers them with. Only the members the device code uses.
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using ServiceStack.Model;

namespace ServiceStack
{
    /// <summary>An error with the HTTP status it is answered with.</summary>
    public class HttpError : Exception, IHasStatusCode
    {
        public HttpError(int statusCode, string errorCode, string message)
            : base(message ?? errorCode)
        {
            StatusCode = statusCode;
            ErrorCode = errorCode;
        }

        public HttpError(HttpStatusCode statusCode, string message)
            : this((int)statusCode, statusCode.ToString(), message)
        {
        }

        public int StatusCode { get; }

        public string ErrorCode { get; }

        public static HttpError NotFound(string message)
        {
            return new HttpError(HttpStatusCode.NotFound, message);
        }

        public static HttpError Unauthorized(string message)
        {
            return new HttpError(HttpStatusCode.Unauthorized, message);
        }

        public static HttpError Forbidden(string message)
        {
            return new HttpError(HttpStatusCode.Forbidden, message);
        }
    }

    /// <summary>The body of an error answer.</summary>
    [DataContract]
    public class ErrorResponse
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>How an exception is answered: its HTTP status and its ResponseStatus.</summary>
    public static class ErrorUtils
    {
        public static int ToStatusCode(this Exception ex)
        {
            if (ex is IHasStatusCode withStatus)
            {
                return withStatus.StatusCode;
            }
            if (ex is FileNotFoundException)
            {
                return (int)HttpStatusCode.NotFound;
            }
            if (ex is ArgumentException || ex is InvalidDataException)
            {
                return (int)HttpStatusCode.BadRequest;
            }
            if (ex is UnauthorizedAccessException)
            {
                return (int)HttpStatusCode.Forbidden;
            }
            if (ex is NotImplementedException || ex is NotSupportedException)
            {
                return (int)HttpStatusCode.MethodNotAllowed;
            }
            return (int)HttpStatusCode.InternalServerError;
        }

        public static ResponseStatus ToResponseStatus(this Exception ex)
        {
            if (ex is IResponseStatusConvertible convertible)
            {
                return convertible.ToResponseStatus();
            }
            return new ResponseStatus
            {
                ErrorCode = (ex as HttpError)?.ErrorCode ?? ex.GetType().Name,
                Message = ex.Message,
            };
        }
    }
}
