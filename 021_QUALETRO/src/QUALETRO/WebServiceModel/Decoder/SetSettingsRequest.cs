using ServiceStack;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.ContextDetails;

namespace QUALETRO.WebServiceModel.Decoder
{
	/// <summary>
	/// Request to set the device's settings.
	/// </summary>
	[Tag("Decoder context")]
	[Route ("/api/decoder/context/settings", "PUT", Summary = "Set the device settings.")]
	public class SetSettingsRequest :  IReturn<SetSettingsResponse>
	{
		/// <summary>
		/// Gets or sets the data structure representing the current client context version.
		/// It maps string (keys), to ulong version.
		/// If it is null/omitted, then a full context will be returned in the <see cref="SetSettingsResponse"/>.
		/// </summary>
		/// <value>The data structure representing the current client context version.</value>
        [ApiMember(
            Name = "MarkMap", 
            Description = "Dictionary representing the current client context version. " +
                "It maps string (keys), to ulong version. " +
                "If it is null/omitted, then a full context will be returned in the SetSettingsResponse.",
			ParameterType = "model"
        )]
        public MarkMap MarkMap { get; set; }

		/// <summary>
		/// Gets or sets the settings.
		/// </summary>
		/// <value>The device settings.</value>
        [ApiMember(
            Name = "Settings", 
            Description = "Device Settings to be applied for this request.",
			ParameterType = "model", 
			IsRequired = true
        )]
		public Settings Settings { get; set; }
	}

	/// <summary>
	/// Response to a SetSettingsRequest.
	/// </summary>
	[Api(Description = "Response to the SetSettingsRequest request.")]
	public class SetSettingsResponse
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
