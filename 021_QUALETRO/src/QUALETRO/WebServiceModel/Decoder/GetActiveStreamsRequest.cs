using System;
using ServiceStack;

namespace QUALETRO.WebServiceModel.Decoder
{
	/// <summary>
	/// Request the list of active streams.
	/// </summary>
	[Tag("Decoder context")]
    [Route("/api/decoder/context/activeStreams", "GET", Summary = "Retrieves the list of active streams.",
		Notes = "Retrieves the list of streams that are being actively decoded.")]
    public class GetActiveStreamsRequest : IReturn<GetActiveStreamsResponse>
	{
	}

	/// <summary>
	/// Response with the list of active streams.
	/// </summary>
    [Api(Description = "Response to the GetActiveStreamsRequest request.")]
	public class GetActiveStreamsResponse
	{
		/// <summary>
		/// Array of information about active streams.
		/// </summary>
		/// <value>The array of <see cref="StreamInfo"/>.</value>
		[ApiMember(Name = "Streams", Description = "Array of active stream information.")]
		public StreamInfo[] Streams { get; set; }

		/// <summary>
		/// Gets or sets the response status.
		/// </summary>
		/// <value>The response status.</value>
        [ApiMember(Name = "ResponseStatus", Description = "Status of the response.", IsRequired = true)]
		public ResponseStatus ResponseStatus { get; set; }

        #region nested types

        /// <summary>
        /// Type that defines a single stream information.
        /// </summary>
        [Api(Description = "Single Stream Information.")]
		public class StreamInfo
        {
			/// <summary>
			/// The stream unique identifier.
			/// </summary>
			/// <value>The stream identifier.</value>
            [ApiMember(Name = "StreamId", Description = "The stream unique Identifier.")]
            public Guid StreamId { get; set; }

			/// <summary>
			/// The stream's friendly name.
			/// </summary>
			/// <value>The friendly name.</value>
            [ApiMember(Name = "FriendlyName", Description = "The stream's friendly name.")]
            public string FriendlyName { get; set; }

			/// <summary>
			/// The stream's URI.
			/// </summary>
			/// <value>The URI.</value>
            [ApiMember(Name = "Uri", Description = "The stream's Uniform Resource Identifier.")]
            public Uri Uri { get; set; }
        }

        #endregion
	}
}
