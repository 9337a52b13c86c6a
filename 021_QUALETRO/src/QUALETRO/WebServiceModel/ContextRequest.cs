using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
	/// <summary>
	/// Request to get the context on the device.
	/// </summary>
	[Route("/api/context", "GET")]
	public class ContextRequest : IReturn<ContextResponse>
	{
        #region Constructors / Destructors

        /// <summary>
        /// Every mark starts at zero, which the settings request's own notes tie to a full context
        /// request; LogMark is not set here and takes its default of zero as a long.
        /// </summary>
        public ContextRequest()
        {
            // A client sends back the marks from its previous response to ask only for what
            // changed; leaving them at zero asks for everything.
            BootMark = 0;
            InfoMark = 0;
            SettingsMark = 0;
            DynamicSettingsMark = 0;
            StatisticsMark = 0;
            GeneralMark = 0;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The boot mark.
        /// </summary>
        /// <value>The boot mark.</value>
		public long BootMark { get; set; }

		/// <summary>
		/// The info mark.
		/// </summary>
		/// <value>The info mark.</value>
		public long InfoMark { get; set; }

		/// <summary>
		/// The settings mark.
		/// </summary>
		/// <value>The settings mark.</value>
		public long SettingsMark { get; set; }

		/// <summary>
		/// The dynamic settings mark.
		/// </summary>
		/// <value>The dynamic settings mark.</value>
		public long DynamicSettingsMark { get; set; }

		/// <summary>
		/// The statistics mark.
		/// </summary>
		/// <value>The statistics mark.</value>
		public long StatisticsMark { get; set; }

		/// <summary>
		/// The general mark.
		/// </summary>
		/// <value>The general mark.</value>
		public long GeneralMark { get; set; }

		/// <summary>
		/// The log mark.
		/// </summary>
		/// <value>The log mark.</value>
		public long LogMark { get; set; }

        #endregion
    }

	/// <summary>
	/// Context response.
	/// </summary>
	public class ContextResponse 
	{
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public Context Context { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public Result Result { get; set; }
	}
}
