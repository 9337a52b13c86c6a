// Stands in for the ServiceStack framework (not served): the error status carried by responses.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ServiceStack
{
    /// <summary>The error, if any, of a response: a code, a message and the errors of single fields.</summary>
    [DataContract]
    public class ResponseStatus
    {
        [DataMember(Order = 1)]
        public string ErrorCode { get; set; }

        [DataMember(Order = 2)]
        public string Message { get; set; }

        [DataMember(Order = 3)]
        public List<ResponseError> Errors { get; set; }

        [DataMember(Order = 4)]
        public string StackTrace { get; set; }
    }

    /// <summary>One error of a response, for one field.</summary>
    [DataContract]
    public class ResponseError
    {
        [DataMember(Order = 1)]
        public string ErrorCode { get; set; }

        [DataMember(Order = 2)]
        public string FieldName { get; set; }

        [DataMember(Order = 3)]
        public string Message { get; set; }
    }
}
