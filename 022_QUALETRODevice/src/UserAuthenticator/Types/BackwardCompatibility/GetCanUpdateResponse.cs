/*
 * Response for can_update: a Result with a public ResponseStatus for errors.
 */
using QUALETRO.Types;
using ServiceStack;

namespace QUALETRO.Device.UserAuthenticator.Types.BackwardCompatibility
{
    public class GetCanUpdateResponse : Result
    {
        public ResponseStatus ResponseStatus { get; set; }
    }
}
