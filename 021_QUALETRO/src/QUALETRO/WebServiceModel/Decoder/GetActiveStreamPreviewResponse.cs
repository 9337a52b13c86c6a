using ServiceStack;

namespace QUALETRO.WebServiceModel.Decoder
{
	/// <summary>
	/// Response with the list of stream previews currently being broadcasted.
	/// </summary>
	[Api(Description = "Response to the GetActiveStreamPreviewRequest request.")]
	public class GetActiveStreamPreviewResponse
	{
		/// <summary>
		/// Gets or sets the mark.
		/// The mark represents the current device context version for the resource(s) where the request was performed.
		/// If the mark is different than the requester's expected mark, the response will include the actual resource(s).
		/// Otherwise, all other fields in the response will be omitted (null).
		/// </summary>
		/// <value>The mark.</value>
        [ApiMember(
            Name = "Mark", 
            Description = "The response device current mark. " +
            "If the request mark is the same as the current device mark, all other response fields are omitted (null).",
            IsRequired = true
        )]
        public ulong Mark { get; set; }

		/// <summary>
		/// Gets or sets the byte array containing the stream preview picture.
		/// </summary>
		/// <value>The stream preview picture in JPEG format as bytes.</value>
        [ApiMember(
            Name = "PreviewPicture", 
            Description = "The stream preview picture is a base64 encoded image data (JPEG data)."
        )]
		public byte[] PreviewPicture { get; set; }

		/// <summary>
		/// Gets or sets the byte array containing the stream audio histogram.
		/// </summary>
		/// <value>The stream preview histogram.</value>
        [ApiMember(
            Name = "AudioHistogram", 
            Description = "The stream preview audio histogram. " +
                "It is a based64 encoded array of bytes representing the signal power value binned by seconds. " +
                "The values are scaled between 0 (silence) and 255 (max volume)."
        )]
		public byte[] AudioHistogram { get; set; }

		/// <summary>
		/// Gets or sets the response status.
		/// </summary>
		/// <value>The response status.</value>
        [ApiMember(Name = "ResponseStatus", Description = "Status of the response.", IsRequired = true)]
		public ResponseStatus ResponseStatus { get; set; }
	}
}
