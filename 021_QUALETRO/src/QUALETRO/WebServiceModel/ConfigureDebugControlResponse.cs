using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Response to the <see cref="ConfigureDebugControlRequest"/> request.
    /// </summary>
    [Api(Description = "Response to the ConfigureDebugControlRequest request.")]
    public class ConfigureDebugControlResponse
    {
        /// <summary>
        /// Result of the configuration.
        /// </summary>
        [ApiMember(Name = "Result", Description = "Result of the configuration.", IsRequired = true)]
        public Result Result { get; set; }
    }
}
