/*
 * Alive response whose only member is a ServiceStack ResponseStatus.
 */
using ServiceStack;

namespace QUALETRO.Device.UserAuthenticator.Types
{
    public class GetAliveResponse
    {
        public ResponseStatus ResponseStatus { get; set; }
    }
}
