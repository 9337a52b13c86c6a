using QUALETRO.Types.Decoder.ContextDetails;
using ServiceStack;

namespace QUALETRO.WebServiceModel.Decoder
{
	/// <summary>
	/// Request to get the context on the device.
	/// </summary>
	[Tag("Decoder context")]
    [Route("/api/decoder/context/settings/default", "GET", Summary = "Get the default device context settings.",
        Notes = "Get a first default device's context settigs. The default settings have a pipeline " +
            "composed of 4 enabled outputs, a network configured to DHCP, and a power policy " +
            "forced to \"no boot\"."
    )]
    public class GetDefaultSettingsRequest : IReturn<GetDefaultSettingsResponse>
	{
	}

	/// <summary>
	/// Response to the <see cref="GetDefaultSettingsRequest"/> request.
	/// </summary>
	[Api(Description = "Response to the GetDefaultSettingsRequest request.")]
	public class GetDefaultSettingsResponse
	{
		/// <summary>
		/// Gets or sets the settings.
		/// </summary>
		/// <value>The context.</value>
		[ApiMember(Name = "Settings", Description = "Device default settings.")]
		public Settings Settings { get; set; }

		/// <summary>
		/// Gets or sets the response status.
		/// </summary>
		/// <value>The response status.</value>
		[ApiMember(Name = "ResponseStatus", Description = "Status of the response.", IsRequired = true)]
		public ResponseStatus ResponseStatus { get; set; }
	}
}
