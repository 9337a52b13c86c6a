using ServiceStack;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request to configure the device debug options.
    /// </summary>
    [Tag("Commands")]
    [Route("/api/command/debug", "POST", Summary = "Configure the device debug options.")]
    public class ConfigureDebugControlRequest : IReturn<ConfigureDebugControlResponse>
    {
        /// <summary>
        /// The debug options.
        /// </summary>
        [ApiMember(Name = "ControlString", Description = "The debug options.", IsRequired = true)]
        public string ControlString { get; set; }
    }
}
