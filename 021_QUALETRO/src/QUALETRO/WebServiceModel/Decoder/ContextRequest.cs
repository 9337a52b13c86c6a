using ServiceStack;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.ContextDetails;

namespace QUALETRO.WebServiceModel.Decoder
{
	/// <summary>
	/// Request to get the context on the device.
	/// </summary>
	[Tag("Decoder context")]
	[Route("/api/decoder/context", "GET", Summary = "Get the context of the device.",
        Notes = "When performing this request for the first time on a device, we must pass a " +
            "null or empty MarkMap. On subsequent requests, populate the " +
            "marks in the MarkMap with those obtained in the previous " +
            "response."
    )]
	public class ContextRequest : IReturn<ContextResponse>
	{
        /// <summary>
        /// Data structure representing the current client context version.
        /// It maps strings (keys) to ulong version.
        /// If it is null/omitted, then a full context will be returned in the <see cref="ContextResponse"/>.
        /// </summary>
        /// <value>The data structure representing the current client context version.</value>
        [ApiMember(
            Name = "MarkMap", 
            Description = "Dictionary representing the current client context version. " +
            "It maps strings (keys) to ulong version. " +
            "If it is null/omitted, then a full context will be returned in the SetSettingsResponse."
        )]
        public MarkMap MarkMap { get; set; }
	}

	/// <summary>
	/// Response to the <see cref="ContextRequest"/> request.
	/// </summary>
	[Api(Description = "Response to the GetContextRequest request.")]
	public class ContextResponse
	{
		/// <summary>
		/// Gets or sets the context.
		/// </summary>
		/// <value>The context.</value>
		[ApiMember(Name = "Context", Description = "Context of the device.", IsRequired = true)]
		public Context Context { get; set; }

		/// <summary>
		/// Gets or sets the response status.
		/// </summary>
		/// <value>The response status.</value>
		[ApiMember(Name = "ResponseStatus", Description = "Status of the response.", IsRequired = true)]
		public ResponseStatus ResponseStatus { get; set; }
	}
}
