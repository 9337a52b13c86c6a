using System.Collections.Generic;
using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request to edit a user.
    /// </summary>
    [Route("/api/users/{Name}/edit", "POST DELETE")]
    public class EditUserRequest : IReturn<AggregateResult>
    {
        /// <summary>
        /// Construct an edit user request.
        /// </summary>
        public EditUserRequest()
        {
            // Defaults keep Name and Permissions non-null when a client omits them from the
            // request body.
            Name = string.Empty;
            Permissions = new List<UserPermissions>();
        }

		public string Name { get; set; }

        public bool IsAdmin { get; set; }

        public List<UserPermissions> Permissions { get; set; }
    }
}
