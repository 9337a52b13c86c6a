using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request to reboot the device.
    /// </summary>
    [Tag("Commands")]
    [Route("/api/command/reboot", "POST", Summary = "Request to reboot the device.")]
    public class RebootRequest : IReturn<Result>
    {
    }
}
