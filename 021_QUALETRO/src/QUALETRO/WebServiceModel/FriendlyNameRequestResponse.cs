using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Response to the <see cref="GetFriendlyNameRequest"/> request.
    /// </summary>
    [Api(Description = "Response to the GetFriendlyNameRequest request.")]
    public class FriendlyNameRequestResponse
    {

        /// <summary>
        /// Result of the operation.
        /// </summary>
        [ApiMember(Name = "Result", Description = "Result of the operation.", IsRequired = true)]
        public Result Result { get; set; }

        /// <summary>
        /// Device friendly name.
        /// </summary>
        [ApiMember(Name = "FriendlyName", Description = "Device friendly name.", IsRequired = true)]
        public string FriendlyName { get; set; }
    }
}
