using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request to set user password.
    /// </summary>
    [Tag("User management")]
    [Route("/api/users/{UserName}/password", "POST", Summary = "Request to change the user password on the device.")]
    public class SetUserPasswordRequest : IReturn<Result>
    {
        /// <summary>
        /// The user name.
        /// </summary>
        [ApiMember(Name = "UserName", Description = "The user name.", IsRequired = true, ExcludeInSchema = true, ParameterType = "path")]
        public string UserName { get; set; }

        /// <summary>
        /// The user password.
        /// </summary>
        [ApiMember(Name = "Password", Description = "The user password.", IsRequired = true, ParameterType = "model")]
        public string Password { get; set; }
    }
}
