/*
 * Alive response deriving from Result, with ResponseStatus as a private field.
 */
using QUALETRO.Types;
using ServiceStack;

namespace QUALETRO.Device.UserAuthenticator.Types.BackwardCompatibility
{
    public class GetAliveResponse : Result
    {
        private ResponseStatus ResponseStatus;
    }
}
