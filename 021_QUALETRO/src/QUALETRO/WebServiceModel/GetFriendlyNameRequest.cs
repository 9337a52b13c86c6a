using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request to get the device friendly name.
    /// </summary>
    [Tag("Generic context")]
    [Route("/api/context/settings/friendly_name", "GET", Summary = "Get the friendly name of the device.")]
    public class GetFriendlyNameRequest : IReturn<FriendlyNameRequestResponse>
    {
    }
}
