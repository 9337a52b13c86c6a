/*
 * Request with no parameters for the alive GET route that the watchdog probe calls.
 */
using ServiceStack;

namespace QUALETRO.Device.UserAuthenticator.Types
{    
    [Route("/api/fwAuthenticator/alive", "GET")]
    public class GetAliveRequest: IReturn<GetAliveResponse>
    {
    }
}
