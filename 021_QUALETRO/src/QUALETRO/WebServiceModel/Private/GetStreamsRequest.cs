using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using QUALETRO.WebServiceModel;

namespace QUALETRO.WebServiceModel.Private
{
	/// <summary>
	/// Gets the Streams Information
	/// </summary>
	[Route("/api/private/encoder/streams", "GET")]
	public class GetStreamsRequest : IReturn<GetStreamsResponse>, IGet
	{
	}

	/// <summary>
	/// Get streams Response
	/// </summary>
	public class GetStreamsResponse
	{
		/// <summary>
		/// Gets or sets the global device network channel port.
		/// </summary>
		/// <value>The global device network cannel port.</value>
		public int GlobalDeviceNetChannelPort { get; set; }

		/// <summary>
		/// Gets or sets the streams.
		/// </summary>
		/// <value>The streams.</value>
		public IEnumerable<StreamInformation> Streams { get; set; }

		/// <summary>
		/// Gets or sets the response status.
		/// </summary>
		/// <value>The response status.</value>
		public ResponseStatus ResponseStatus { get; set; }
	}

	/// <summary>
	/// Stream information.
	/// </summary>
	[DataContract]
	public class StreamInformation
	{
		/// <summary>
		/// Gets or sets the URI.
		/// </summary>
		/// <value>The URI.</value>
		[DataMember]
		public System.Uri Uri { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is HDCP.
		/// </summary>
		/// <value><c>true</c> if this instance is HDCP; otherwise, <c>false</c>.</value>
		[DataMember]
		public bool IsHDCP { get; set; }

		/// <summary>
		/// Gets or sets the HDCP information list.
		/// These informations are about all the modules that may have produced HDCP streams.
		/// </summary>
		/// <value>The HDCP information list.</value>
		[DataMember(IsRequired=false, EmitDefaultValue=false)]
		public HDCPInformation[] HDCPInformationList { get; set; }

		/// <summary>
		/// The network channel port.
		/// </summary>
		/// <value>The network channel port.</value>
		[DataMember]
		public ushort NetChannelPort { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance is low latency.
		/// </summary>
		/// <value><c>true</c> if this instance is low latency; otherwise, <c>false</c>.</value>
		[DataMember]
		public bool IsLowLatency { get; set; }
	}

	/// <summary>
	/// HDCPInformation contains information about an HDCP stream.
	/// It identifies the port index where the HDCP stream was produced.
	/// It identifies the module ID that produced this HDCP stream.
	/// It identifies the version of HDCP.
	/// </summary>
	[DataContract]
	public class HDCPInformation
	{
		/// <summary>
		/// Gets or sets the index of the port.
        /// The port index is the index of the input or output port.
		/// </summary>
		/// <value>The index of the port.</value>
		[DataMember]
		public int PortIndex { get; set; }

		/// <summary>
		/// Gets or sets the module identifier.
		/// </summary>
		/// <value>The module identifier.</value>
		[DataMember]
		public System.Guid ModuleId { get; set; }

		/// <summary>
		/// Gets or sets the HDCP version.
		/// </summary>
		/// <value>The HDCP version.</value>
		[DataMember]
		public string HDCPVersion { get; set; }

		/// <summary>
		/// Gets or sets the HDCP stream ID type.
		/// </summary>
		/// <value>The stream ID type.</value>
		[DataMember]
		public HDCPStreamIDType StreamIDType { get; set; }
	}

	/// <summary>
	/// HDCP Stream ID type.
	/// </summary>
	[DataContract]
	public class HDCPStreamIDType
	{
		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		[DataMember]
		public int Type { get; set; }
	}
}
