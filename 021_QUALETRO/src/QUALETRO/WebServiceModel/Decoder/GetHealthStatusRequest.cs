using System.Collections.Generic;
using ServiceStack;
using QUALETRO.Types.Decoder.ContextDetails;

namespace QUALETRO.WebServiceModel.Decoder
{
	/// <summary>
	/// Request to get the Global Health status on the device.
	/// </summary>
	[Tag("Misc")]
	[Route ("/api/decoder/health", "GET", Summary = "Get the device health status.")]
	public class GetHealthStatusRequest : IReturn<GetHealthStatusResponse>
    {
    }

	/// <summary>
	/// Response to the <see cref="GetHealthStatusRequest"/> request.
	/// </summary>
	[Api(Description = "Response to the GetHealthStatusRequest request.")]
	public class GetHealthStatusResponse
	{
		/// <summary>
		/// Gets or sets a value indicating whether this instance is healthy.
		/// </summary>
		/// <value><c>true</c> if this instance is healthy; otherwise, <c>false</c>.</value>
		[ApiMember(Name = "IsHealthy", Description = "Global Health status for the device.", IsRequired = true)]
		public bool IsHealthy { get; set; }

		/// <summary>
		/// Gets or sets the messages.
		/// </summary>
		/// <value>The messages.</value>
		[ApiMember(Name = "Messages", Description = "List of Global Health status messages.")]
		public IEnumerable<string> Messages { get; set; }

		/// <summary>
		/// Gets or sets the list of <see cref="HealthStatus"/> providers.
		/// </summary>
		/// <value>The health status collection.</value>
		[ApiMember(Name = "HealthStatusCollection", Description = "List of sub-systems Health providers.", AllowMultiple = true)]
		public IEnumerable<HealthStatus> HealthStatusCollection { get; set; }

		/// <summary>
		/// Gets or sets the response status.
		/// </summary>
		/// <value>The response status.</value>
		[ApiMember(Name = "ResponseStatus", Description = "Status of the response.", IsRequired = true)]
		public ResponseStatus ResponseStatus { get; set; }
	}
}
