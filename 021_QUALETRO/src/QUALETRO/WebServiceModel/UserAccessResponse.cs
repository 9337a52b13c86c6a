using ServiceStack;
using System.Collections.Generic;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Response to the UserAccessRequest request.
    /// </summary>
    [Api(Description = "Response to the UserAccessRequest request.")]
    public class UserAccessResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserAccessResponse"/> class.
        /// </summary>
        public UserAccessResponse()
        {
            // Starts as an empty list rather than null, so a response built without permissions
            // still serialises the required Permissions member and callers can iterate it without
            // a null check.
            Permissions = new List<UserPermissions>();
        }

        /// <summary>
        /// Indicates whether the user has the 'Admin' role.
        /// </summary>
        [ApiMember(Name = "IsAdmin", Description = "Indicates whether the user has the 'Admin' role.", IsRequired = true)]
        public bool IsAdmin { get; set; }

        /// <summary>
        /// Indicates whether the user has the 'Default Admin' role.
        /// </summary>
        [ApiMember(Name = "IsDefaultAdmin", Description = "Indicates whether the user has the 'Default Admin' role.", IsRequired = true)]
        public bool IsDefaultAdmin { get; set; }

        /// <summary>
        /// User's list of permissions authorized on the device.
        /// </summary>
        [ApiMember(Name = "Permissions", Description = "User's list of permissions authorized on the device.", AllowMultiple = true, IsRequired = true)]
        public List<UserPermissions> Permissions { get; set; }
    }
}
