using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request set the device friendly name.
    /// </summary>
    [Route("/api/context/settings/friendly_name", "PUT")]
    public class SetFriendlyNameRequest : IReturn<FriendlyNameRequestResponse>
    {
        /// <summary>
        /// Device friendly name.
        /// </summary>
        public string FriendlyName { get; set; }
    }
}
