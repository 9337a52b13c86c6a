/*
 * Defines the protobuf-serialized request and response messages for a ServiceStack web service,
 * covering settings results, setting the time, user management and video output. Each ProtoMember
 * number fixes a field's position on the wire, so renumbering one breaks compatibility with
 * existing peers.
 */
namespace Garvevik.WebServiceModel
{
    using ProtoBuf;

    using ServiceStack.ServiceHost;

    using Garvevik.Types;


    [ProtoContract]
    public class SetSettingsRequestResponse
    {
        /// <summary>
        /// Both members are created up front, so a freshly built response has non-null Results and
        /// ContextData.
        /// </summary>
        public SetSettingsRequestResponse() 
        {
            Results = new ResultCollection();
            ContextData = new ContextData();
        }

        [ProtoMember(1)]
        public ResultCollection Results { get; set; }

        [ProtoMember(2)]
        public ContextData ContextData { get; set; }

    }

    [ProtoContract]
    public class TimeRequest : IReturn<Result>, IReturn
    {
        /// <summary>
        /// Lets a serializer create an instance before it fills Time.
        /// </summary>
        public TimeRequest()
        { }

        public TimeRequest(SystemTime time)
        {
            Time = time;
        }

        [ProtoMember(1)]
        public SystemTime Time { get; set; }
    }

    [ProtoContract]
    public class SetUserAccessCodeRequest : IReturn<Result>, IReturn
    {
        [ProtoMember(1)]
        public string Username { get; set; }

        [ProtoMember(2)]
        public string AccessCode { get; set; }

    }

    [ProtoContract]
    public class AddUserRequest : IReturn<Result>, IReturn
    {
        [ProtoMember(1)]
        public string Username { get; set; }

        [ProtoMember(2)]
        public string AccessCode { get; set; }

        [ProtoMember(3)]
        public UserRole Role { get; set; }
    }

    [ProtoContract]
    public class VideoOutRequest
    {
        [ProtoMember(1)]
        public VideoOutData VideoOut { get; set; }
    }

    
    [ProtoContract]
    public class VideoOutRequestResponse 
    {
        [ProtoMember(1)]
        public VideoOutData VideoOut { get; set; }

        [ProtoMember(2)]
        public Result Result { get; set; }
    }
}
