/*
 * Request with no parameters for the internal can_update GET route, returning
 * GetCanUpdateResponse.
 */
using ServiceStack;

namespace QUALETRO.Device.UserAuthenticator.Types.BackwardCompatibility
{
    [Route("/internal/api/can_update", "GET", Summary = "Request whether the user is authorized to update the device's firmware.")]
    public class GetCanUpdateRequest : IReturn<GetCanUpdateResponse>
    {
    }
}
