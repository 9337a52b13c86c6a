using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request, by the default admin, to create the first actual admin user, which replaces the
    /// default admin.
    /// </summary>
    [Tag("User management")]
    [Route("/api/first_admin", "PUT", Summary = "Create the first admin user, replacing the default admin.")]
    public class FirstAdminUserRequest : IReturn<AggregateResult>
    {
        /// <summary>
        /// Name of the new admin user.
        /// </summary>
        [ApiMember(Name = "UserName", Description = "Name of the new admin user.", IsRequired = true)]
        public string UserName { get; set; }

        /// <summary>
        /// Password of the new admin user.
        /// </summary>
        [ApiMember(Name = "Password", Description = "Password of the new admin user.", IsRequired = true)]
        public string Password { get; set; }
    }
}
