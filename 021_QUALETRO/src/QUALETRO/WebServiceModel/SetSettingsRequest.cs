using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
	/// <summary>
	/// Request to set the device's settings.
	/// </summary>
	[Route ("/api/context/settings", "PUT")]
	public class SetSettingsRequest : IReturn<SetSettingsRequestResponse>
	{
		/// <summary>
		/// Gets or sets the context.
		/// </summary>
		public Settings Settings { get; set; }

		/// <summary>
		/// Extra Settings in the form of path-value pairs that were retrieved
		/// the last time we performed a full context request (SettingsMark == 0).
		/// </summary>
		/// <value>The extra data.</value>
		public SettingsExtraData ExtraData { get; set; }
	}

	/// <summary>
	/// Response to an asynchronous SetSettingsRequest.
	/// </summary>
	public class SetSettingsRequestResponse
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SetSettingsRequestResponse"/> class.
		/// </summary>
		public SetSettingsRequestResponse()
		{
			// Become a success by default.
			Result = new AggregateResult ();

			// A non-null empty context is created so that a response whose handler never fills it
			// still carries a Context object instead of null.
			Context = new Context ();
		}

		/// <summary>
		/// Result of the operation, including potential applicaitons
		/// that are loaded from SetSettingsReqeust (sync)
		/// </summary>
		/// <value>The result code.</value>
		public AggregateResult Result { get; set; }

		/// <summary>
		/// The full device context after the settings were changed.
		/// </summary>
		/// <value>The context.</value>
		public Context Context { get; set; }
	}
	
}
