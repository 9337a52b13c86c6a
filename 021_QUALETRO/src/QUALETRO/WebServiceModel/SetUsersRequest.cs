using System.Collections.Generic;
using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request to set the whole user table: listed users are added or edited, the others deleted.
    /// </summary>
    [Tag("User management")]
    [Route("/api/users", "PUT", Summary = "Set all registered users.")]
    public class SetUsersRequest : IReturn<SetUsersResponse>
    {
        /// <summary>
        /// Construct an empty request.
        /// </summary>
        public SetUsersRequest() { Users = new List<UserEdition>(); }

        /// <summary>
        /// The users to keep, with their credentials changes.
        /// </summary>
        [ApiMember(Name = "Users", Description = "The users to keep, with their credentials changes. At least one must be an admin.", AllowMultiple = true, IsRequired = true)]
        public List<UserEdition> Users { get; set; }
    }
}
