/*
 * Declares the request and response messages of a ServiceStack web service, all serialized with
 * protobuf-net. A request that implements IReturn<T> names the type typed clients deserialize its
 * reply into. Responses pair a payload with a status member: Result, DeviceResult,
 * ResultCollection or ServiceStack's ResponseStatus. On the wire, fields are identified by their
 * ProtoMember numbers, not their property names, so renumbering or reusing a tag breaks peers
 * built against the old numbers. Tags are counted separately in each class, which is why the same
 * property can sit at different numbers in different types.
 */
using System.Collections.Generic;
using Garvevik.Types;
using ProtoBuf;
using ServiceStack.ServiceHost;
using ServiceStack.ServiceInterface.ServiceModel;

namespace Garvevik.WebServiceModel
{
	[ProtoContract]
	public class AccessCodeRequestResponse
	{
		/// <summary>
		/// ResponseStatus is ServiceStack's status type and is carried here beside the device-level
		/// Result, at tags 1 and 2.
		/// </summary>
		[ProtoMember(1)]
		public ResponseStatus ResponseStatus { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
	}

	/// <summary>
	/// Has no IReturn marker, so a typed ServiceStack client cannot infer the reply type from it,
	/// and the caller has to name the response type when sending it.
	/// </summary>
	[ProtoContract]
	public class AnalogAudioOutRequest
	{
		[ProtoMember(1)]
		public AudioOutData AudioOut { get; set; }
	}

	[ProtoContract]
	public class AnalogAudioOutRequestResponse
	{
		[ProtoMember(1)]
		public ResponseStatus ResponseStatus { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
		/// <summary>
		/// AudioOut sits at tag 3 here, after the two status fields, while the request carries it
		/// at tag 1; each class has its own tag space, so the two do not clash.
		/// </summary>
		[ProtoMember(3)]
		public AudioOutData AudioOut { get; set; }
	}

	/// <summary>
	/// Carries both outputs in one message, analog at tag 1 and HDMI at tag 2; a member left null
	/// is simply not written by protobuf-net.
	/// </summary>
	[ProtoContract]
	public class AudioOutRequest
	{
		[ProtoMember(1)]
		public AudioOutData AnalogAudioOut { get; set; }
		[ProtoMember(2)]
		public AudioOutData HdmiAudioOut { get; set; }
	}

	[ProtoContract]
	public class AudioOutRequestResponse
	{
		[ProtoMember(1)]
		public AudioOutData AnalogAudioOut { get; set; }
		[ProtoMember(2)]
		public AudioOutData HdmiAudioOut { get; set; }
		/// <summary>
		/// Result comes third here, after both outputs, unlike the single-output responses, which
		/// put their status fields first.
		/// </summary>
		[ProtoMember(3)]
		public Result Result { get; set; }
	}

	[ProtoContract]
	public class BootPartitionRequestResponse
	{
		[ProtoMember(1)]
		public PartitionSelect Partition { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
	}

	/// <summary>
	/// Has no members, so it serializes to an empty message, and the reply is read as a plain
	/// Result rather than a wrapper response.
	/// </summary>
	[ProtoContract]
	public class CommandReboot : IReturn<Result>
	{
	}

	[ProtoContract]
	public class ContextRequest : IReturn<ContextRequestResponse>
	{
		/// <summary>
		/// Zero is already the default for long, so a new request sends 0 in all five marks unless
		/// the caller sets one before sending.
		/// </summary>
		public ContextRequest()
		{
			InfoMark = 0;
			SettingsMark = 0;
			StatisticsMark = 0;
			BootMark = 0;
			GeneralMark = 0;
		}

		/// <summary>
		/// The five marks are separate long values at tags 1 to 5; DecoderContextRequest and
		/// EncoderContextRequest repeat this exact layout, so a tag change here should be checked
		/// against those two.
		/// </summary>
		[ProtoMember(1)]
		public long InfoMark { get; set; }
		[ProtoMember(2)]
		public long SettingsMark { get; set; }
		[ProtoMember(3)]
		public long StatisticsMark { get; set; }
		[ProtoMember(4)]
		public long BootMark { get; set; }
		[ProtoMember(5)]
		public long GeneralMark { get; set; }
	}

	[ProtoContract]
	public class ContextRequestResponse
	{
		[ProtoMember(1)]
		public ContextData ContextData { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
	}

	/// <summary>
	/// Same five-mark layout and zeroing constructor as ContextRequest, but the typed reply carries
	/// DecoderContextData instead of ContextData.
	/// </summary>
	[ProtoContract]
	public class DecoderContextRequest : IReturn<DecoderContextRequestResponse>
	{
		public DecoderContextRequest()
		{
			InfoMark = 0;
			SettingsMark = 0;
			StatisticsMark = 0;
			BootMark = 0;
			GeneralMark = 0;
		}

		[ProtoMember(1)]
		public long InfoMark { get; set; }
		[ProtoMember(2)]
		public long SettingsMark { get; set; }
		[ProtoMember(3)]
		public long StatisticsMark { get; set; }
		[ProtoMember(4)]
		public long BootMark { get; set; }
		[ProtoMember(5)]
		public long GeneralMark { get; set; }
	}

	[ProtoContract]
	public class DecoderContextRequestResponse
	{
		[ProtoMember(1)]
		public DecoderContextData ContextData { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
	}

	[ProtoContract]
	public class DeleteFile : IReturn<DeleteFileResponse>
	{
		/// <summary>
		/// FileName carries a ProtoMember tag, so protobuf-net writes it in the binary form as well
		/// as through serializers that read plain properties.
		/// </summary>
		[ProtoMember(1)]
		public string FileName { get; set; }
	}

	[ProtoContract]
	public class DeleteFileResponse
	{
		/// <summary>
		/// Creating the collection here gives a newly built response a non-null Results, so code
		/// filling it does not need a null check; ContextData is not set and stays null until
		/// assigned.
		/// </summary>
		public DeleteFileResponse()
		{
			Results = new ResultCollection();
		}
		
		[ProtoMember(1)]
		public DecoderContextData ContextData { get; set; }
		[ProtoMember(2)]
		public ResultCollection Results { get; set; }
	}

	/// <summary>
	/// Unlike DeleteFile, it carries no file name, so the message is empty and the request itself
	/// names no files.
	/// </summary>
	[ProtoContract]
	public class DeleteFiles : IReturn<DeleteFilesResponse>
	{
		
	}

	[ProtoContract]
	public class DeleteFilesResponse
	{
		public DeleteFilesResponse()
		{
			Results = new ResultCollection();
		}
		
		[ProtoMember(1)]
		public DecoderContextData ContextData { get; set; }
		[ProtoMember(2)]
		public ResultCollection Results { get; set; }
	}

	[ProtoContract]
	public class DeleteUserRequest : IReturn<Result>
	{
		/// <summary>
		/// Username is the only input, and the reply is a plain Result rather than a wrapper
		/// response.
		/// </summary>
		[ProtoMember(1)]
		public string Username { get; set; }
	}

	[ProtoContract]
	public class EncoderContextRequest : IReturn<EncoderContextRequestResponse>
	{
		public EncoderContextRequest()
		{
			InfoMark = 0;
			SettingsMark = 0;
			StatisticsMark = 0;
			BootMark = 0;
			GeneralMark = 0;
		}

		[ProtoMember(1)]
		public long InfoMark { get; set; }
		[ProtoMember(2)]
		public long SettingsMark { get; set; }
		[ProtoMember(3)]
		public long StatisticsMark { get; set; }
		[ProtoMember(4)]
		public long BootMark { get; set; }
		[ProtoMember(5)]
		public long GeneralMark { get; set; }
	}

	[ProtoContract]
	public class EncoderContextRequestResponse
	{
		[ProtoMember(1)]
		public EncoderContextData ContextData { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
	}

	/// <summary>
	/// SessionKey is a string, matching the SessionKey that BeginFileUploadResponse returns; like
	/// the delete responses, the reply uses DecoderContextData and a ResultCollection.
	/// </summary>
	[ProtoContract]
	public class EndFileUpload : IReturn<EndFileUploadResponse>
	{
		[ProtoMember(1)]
		public string SessionKey { get; set; }
	}

	[ProtoContract]
	public class EndFileUploadResponse
	{
		public EndFileUploadResponse()
		{
			Results = new ResultCollection();
		}
		
		[ProtoMember(1)]
		public DecoderContextData ContextData { get; set; }
		[ProtoMember(2)]
		public ResultCollection Results { get; set; }
	}

	[ProtoContract]
	public class GetDecoderSettingsRequest : IReturn<GetDecoderSettingsRequestResponse>
	{
	}

    /// <summary>
    /// Marked with ProtoContract, so protobuf-net treats this type as a contract and uses its
    /// ProtoMember tags.
    /// </summary>
    [ProtoContract]
    public class GetDecoderSettingsRequestResponse
    {
		[ProtoMember(1)]
		public Result Result { get; set; }
		[ProtoMember(2)]
		public DecoderSettingsData DeviceSettings { get; set; }
    }

    /// <summary>
    /// Its IReturn names GetDeviceSettingsRequestResponse, so defaults come back in the same shape
    /// as device settings, with Settings at tag 1 and Result at tag 2.
    /// </summary>
    [ProtoContract]
	public class GetDefaultSettingsRequest : IReturn<GetDeviceSettingsRequestResponse>
	{
	}

	[ProtoContract]
	public class GetAllDecodeStreams : IReturn<GetAllDecodeStreamsResponse>
	{
		
	}

	[ProtoContract]
	public class GetAllDecodeStreamsResponse
	{
		/// <summary>
		/// Keyed by DecodeStreamId; protobuf-net writes a dictionary as repeated key/value entries,
		/// so both the key and value types must be serializable by it.
		/// </summary>
		[ProtoMember(1)]
		public Dictionary<DecodeStreamId, DecodeStreamData> Streams { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}

	/// <summary>
	/// The reply is a bare dictionary from string key to UserRole, with no status member around it.
	/// </summary>
	[ProtoContract]
	public class GetAllUsersRequest : IReturn<Dictionary<string, UserRole>>
	{
	}
	[ProtoContract]
	public class GetAudioCapture : IReturn<GetAudioCaptureResponse>
	{
		
	}

	[ProtoContract]
	public class GetAudioCaptureResponse
	{
		[ProtoMember(1)]
		public CaptureAudioData Data { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}

	/// <summary>
	/// Shares BootPartitionRequestResponse with SetBootPartitionRequest, so reading and setting the
	/// partition both reply with a Partition and a Result.
	/// </summary>
	[ProtoContract]
	public class GetBootPartitionRequest : IReturn<BootPartitionRequestResponse>
	{
	}

	[ProtoContract]
	public class GetCapture : IReturn<GetCaptureResponse>
	{
		
	}

	[ProtoContract]
	public class GetCaptureResponse
	{
		[ProtoMember(1)]
		public CaptureData Data { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}

	/// <summary>
	/// Has no IReturn marker, unlike GetEncoderData, so typed clients are not told to expect
	/// GetDecoderDataResponse.
	/// </summary>
	[ProtoContract]
	public class GetDecoderData
	{
		
	}

	[ProtoContract]
	public class GetDecoderDataResponse
	{
		[ProtoMember(1)]
		public DecoderSettingsData Data { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}

	[ProtoContract]
	public class GetDecodeStream : IReturn<GetDecodeStreamResponse>
	{
		[ProtoMember(1)]
		public DecodeStreamId Id { get; set; }
	}

	[ProtoContract]
	public class GetDecodeStreamResponse
	{
		[ProtoMember(1)]
		public DecodeStreamData Stream { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}

	/// <summary>
	/// The IReturn type names GetDefaultImageResponse, so typed clients deserialize the reply as
	/// GetDefaultImageResponse.
	/// </summary>
	[ProtoContract]
	public class GetDefaultImage : IReturn<GetDefaultImageResponse>
	{
	}

	[ProtoContract]
	public class GetDefaultImageResponse
	{
		[ProtoMember(1)]
		public string DefaultImagePath { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}

	[ProtoContract]
	public class GetDeviceSettingsRequestResponse
	{
		[ProtoMember(1)]
		public DeviceSettingsData Settings { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
	}

	[ProtoContract]
	public class GetEncoderData : IReturn<GetEncoderDataResponse>
	{
	}

	[ProtoContract]
	public class GetEncoderDataResponse
	{
		[ProtoMember(1)]
		public EncoderSettingsData Data { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}

	[ProtoContract]
	public class GetEncoderSettingsRequest : IReturn<GetEncoderSettingsRequestResponse>
	{
	}

    /// <summary>
    /// Marked with ProtoContract, so protobuf-net treats this type as a contract and uses its
    /// ProtoMember tags.
    /// </summary>
    [ProtoContract]
    public class GetEncoderSettingsRequestResponse
    {
		[ProtoMember(1)]
		public Result Result { get; set; }
		[ProtoMember(2)]
		public EncoderSettingsData DeviceSettings { get; set; }
    }

	[ProtoContract]
	public class GetEncoderVideoOutput : IReturn<GetEncoderVideoOutputResponse>
	{
	}

	[ProtoContract]
	public class GetEncoderVideoOutputResponse
	{
		[ProtoMember(1)]
		public EncoderVideoOutData Data { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}
	[ProtoContract]
	public class GetEncoding : IReturn<GetEncodingResponse>
	{
		
	}

	[ProtoContract]
	public class GetEncodingResponse
	{
		[ProtoMember(1)]
		public EncodingData Data { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}

	[ProtoContract]
	public class GetFriendlyNameRequest
	{
	}

	[ProtoContract]
	public class FriendlyNameRequestResponse
	{
		[ProtoMember(1)]
		public ResponseStatus ResponseStatus { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
		[ProtoMember(3)]
		public string FriendlyName { get; set; }
	}

	[ProtoContract]
	public class GetHdmiEdid : IReturn<GetHdmiEdidResponse>
	{
		
	}

	[ProtoContract]
	public class GetHdmiEdidResponse
	{
		/// <summary>
		/// The bytes travel as one length-prefixed bytes field, and a null array leaves the field
		/// out of the message.
		/// </summary>
		[ProtoMember(1)]
		public byte[] HdmiEdid { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}

	[ProtoContract]
	public class GetMultiCast : IReturn<GetMultiCastResponse>
	{
		
	}

	[ProtoContract]
	public class GetMultiCastResponse
	{
		[ProtoMember(1)]
		public MulticastData Data { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
	}

    /// <summary>
    /// Marked with ProtoContract, so protobuf-net treats this type as a contract and uses its
    /// ProtoMember tags.
    /// </summary>
    [ProtoContract]
    public class GetSettingsRequestResponse
    {
		/// <summary>
		/// Result is at tag 1 and the settings at tag 2, the reverse of
		/// GetDeviceSettingsRequestResponse, which holds the same DeviceSettingsData type; despite
		/// the matching member types, the two classes are not interchangeable on the wire.
		/// </summary>
		[ProtoMember(1)]
		public Result Result { get; set; }
		[ProtoMember(2)]
		public DeviceSettingsData DeviceSettings { get; set; }
    }

	[ProtoContract]
	public class GetUserRoleRequest : IReturn<GetUserRoleRequestResponse>
	{
		[ProtoMember(1)]
		public string Username { get; set; }
	}

	[ProtoContract]
	public class GetUserRoleRequestResponse
	{
		/// <summary>
		/// Unlike the other responses in this file, it has no status member, only Role at tag 1.
		/// </summary>
		[ProtoMember(1)]
		public UserRole Role { get; set; }
	}

	[ProtoContract]
	public class GetVideoCapture : IReturn<GetVideoCaptureResponse>
	{
	}

	[ProtoContract]
	public class GetVideoCaptureResponse
	{
		/// <summary>
		/// Result sits between the two capture values at tag 2, so the payload fields are split
		/// across tags 1 and 3.
		/// </summary>
		[ProtoMember(1)]
		public CaptureFpsDivider FpsDivider { get; set; }
		[ProtoMember(2)]
		public DeviceResult Result { get; set; }
		[ProtoMember(3)]
		public int NoSignalDelay { get; set; }
	}

	[ProtoContract]
	public class HdmiAudioOutRequest
	{
		[ProtoMember(1)]
		public AudioOutData AudioOut { get; set; }
	}

	[ProtoContract]
	public class HdmiAudioOutRequestResponse
	{
		[ProtoMember(1)]
		public ResponseStatus ResponseStatus { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
		[ProtoMember(3)]
		public AudioOutData AudioOut { get; set; }
	}

	[ProtoContract]
	public class InfoRequest : IReturn<InfoRequestResponse>
	{
	}

	[ProtoContract]
	public class InfoRequestResponse
	{
		[ProtoMember(1)]
		public DeviceInfoData Info { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
	}

	/// <summary>
	/// An empty request; its response puts the EDID bytes at tag 3, after ResponseStatus and
	/// Result, while GetHdmiEdidResponse carries its bytes at tag 1.
	/// </summary>
	[ProtoContract]
	public class MonitorEdidRequest
	{
	}

	[ProtoContract]
	public class MonitorEdidRequestResponse
	{
		[ProtoMember(1)]
		public ResponseStatus ResponseStatus { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
		[ProtoMember(3)]
		public byte[] EDID { get; set; }
	}

	/// <summary>
	/// Although it is a Get request, it carries a string-keyed Interfaces dictionary, the same
	/// shape used by NetworkRequestResponse and SetNetworkRequest.
	/// </summary>
	[ProtoContract]
	public class GetNetworkRequest
	{
		[ProtoMember(1)]
		public Dictionary<string, NetworkConfigData> Interfaces { get; set; }
    }

	[ProtoContract]
	public class NetworkRequestResponse
	{
		[ProtoMember(1)]
		public ResponseStatus ResponseStatus { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
		[ProtoMember(3)]
		public Dictionary<string, NetworkConfigData> Interfaces { get; set; }
	}

	/// <summary>
	/// The payload goes in at tag 1, and the response returns a ProcampsData at tag 3, after
	/// ResponseStatus and Result.
	/// </summary>
	[ProtoContract]
	public class ProcampsRequest
	{
		[ProtoMember(1)]
		public ProcampsData Procamps { get; set; }
	}

	[ProtoContract]
	public class ProcampsRequestResponse
	{
		[ProtoMember(1)]
		public ResponseStatus ResponseStatus { get; set; }
		[ProtoMember(2)]
		public Result Result { get; set; }
		[ProtoMember(3)]
		public ProcampsData Procamps { get; set; }
	}
	/// <summary>
	/// The chosen partition goes at tag 1, and the reply type BootPartitionRequestResponse also has
	/// a Partition field next to its Result.
	/// </summary>
	[ProtoContract]
	public class SetBootPartitionRequest : IReturn<BootPartitionRequestResponse>
	{
		[ProtoMember(1)]
		public PartitionSelect Partition { get; set; }
	}
	/// <summary>
	/// An empty request; the response supplies SessionKey and UploadFolder strings, and
	/// EndFileUpload takes a SessionKey string under the same name.
	/// </summary>
	[ProtoContract]
	public class BeginFileUpload : IReturn<BeginFileUploadResponse>
	{

	}

	[ProtoContract]
	public class BeginFileUploadResponse
	{
		public BeginFileUploadResponse()
		{
			Results = new ResultCollection();
		}

		[ProtoMember(1)]
		public string SessionKey { get; set; }
		[ProtoMember(2)]
		public string UploadFolder { get; set; }
		[ProtoMember(3)]
		public ResultCollection Results { get; set; }
	}

	[ProtoContract]
	public class SetDecoderSettingsRequest : IReturn<SetDecoderSettingsRequestResponse>
	{
		[ProtoMember(1)]
		public DecoderSettingsData DeviceSettings { get; set; }
		[ProtoMember(2)]
		public DeviceSettingsExtraData ExtraData { get; set; }
	}

	[ProtoContract]
	public class SetDecoderSettingsRequestResponse
	{
		/// <summary>
		/// Both members are created here, unlike the delete and upload responses, which leave
		/// ContextData null, so a new instance of this response has Results and ContextData both
		/// non-null.
		/// </summary>
		public SetDecoderSettingsRequestResponse()
		{
			Results = new ResultCollection();
			ContextData = new DecoderContextData();
		}
		
		[ProtoMember(1)]
		public ResultCollection Results { get; set; }

		[ProtoMember(2)]
		public DecoderContextData ContextData { get; set; }
	}

	[ProtoContract]
	public class SetEncoderSettingsRequest : IReturn<SetEncoderSettingsRequestResponse>
	{
		[ProtoMember(1)]
		public EncoderSettingsData DeviceSettings { get; set; }
		[ProtoMember(2)]
		public DeviceSettingsExtraData ExtraData { get; set; }
	}

	[ProtoContract]
	public class SetEncoderSettingsRequestResponse
	{
		/// <summary>
		/// Mirrors the decoder constructor, with EncoderContextData in place of DecoderContextData,
		/// so both members start non-null.
		/// </summary>
		public SetEncoderSettingsRequestResponse()
		{
			Results = new ResultCollection();
			ContextData = new EncoderContextData();
		}

		[ProtoMember(1)]
		public ResultCollection Results { get; set; }

		[ProtoMember(2)]
		public EncoderContextData ContextData { get; set; }
	}

	/// <summary>
	/// The reply is a bare DeviceResult rather than a wrapper, and the new name is the only field,
	/// at tag 1.
	/// </summary>
	[ProtoContract]
	public class SetFriendlyNameRequest : IReturn<DeviceResult>
	{
		[ProtoMember(1)]
		public string FriendlyName { get; set; }
	}

	/// <summary>
	/// Empty and without an IReturn marker, so a typed client sending it has to name the response
	/// type itself.
	/// </summary>
	[ProtoContract]
	public class GetSettingsRequest
	{
	}

	[ProtoContract]
	public class SetNetworkRequest
	{
		[ProtoMember(1)]
		public Dictionary<string, NetworkConfigData> Interfaces { get; set; }
    }

	/// <summary>
	/// Pairs DeviceSettingsData with DeviceSettingsExtraData at tags 1 and 2, the same layout the
	/// decoder and encoder set requests use with their own settings types.
	/// </summary>
	[ProtoContract]
	public class SetSettingsRequest : IReturn<SetSettingsRequestResponse>
	{
		[ProtoMember(1)]
		public DeviceSettingsData DeviceSettings { get; set; }
		[ProtoMember(2)]
		public DeviceSettingsExtraData ExtraData { get; set; }
	}
}
