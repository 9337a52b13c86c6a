/*
 * Describes a PUT to /api/users/{Name} that creates a user, with Name taken from the route and a
 * Result returned.
 */
using System.Collections.Generic;
using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request to create a user
    /// </summary>
    [Route("/api/users/{Name}", "PUT")]
    public class UserRequest : IReturn<Result>
    {
        /// <summary>
        /// Only Name gets a default here; Permissions stays null unless the request supplies it.
        /// </summary>
        public UserRequest() { Name = string.Empty;}

        public string Name { get; set; }

        public string Password { get; set; }

        public bool IsAdmin { get; set; }

        public List<UserPermissions> Permissions { get; set; }
    }
}
