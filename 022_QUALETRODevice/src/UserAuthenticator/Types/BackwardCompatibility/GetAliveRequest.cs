/*
 * Request for the alive GET route, typed to the compatibility response.
 */
using ServiceStack;

namespace QUALETRO.Device.UserAuthenticator.Types.BackwardCompatibility
{
    [Route("/api/fwAuthenticator/alive", "GET")]
    public class GetAliveRequest: IReturn<GetAliveResponse>
    {
    }
}
