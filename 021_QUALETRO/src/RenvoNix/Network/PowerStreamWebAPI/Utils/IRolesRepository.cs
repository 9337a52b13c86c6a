using System.Collections.Generic;
using ServiceStack;
using ServiceStack.Configuration;
using ServiceStack.OrmLite;


namespace RenvoNix.Network.PowerStreamWebAPI.Utils
{
    /// <summary>
    /// The repository  allows for getting permissions for the arrays of roles.
    /// </summary>
    public interface IRolesRepository : IRequiresSchema
    {
        /// <summary>
        /// The params and IEnumerable overloads accept the same entries.
        /// </summary>
        void AddRolePermissions(params RolePermissions[] entries);

        void AddRolePermissions(IEnumerable<RolePermissions> entries);

        /// <summary>
        /// Returns permissions granted to any of the given roles. With no roles, there are no
        /// permissions to collect.
        /// </summary>
        IEnumerable<string> GetPermissionsForRoles(params string[] roles);

        /// <summary>
        /// Takes a sequence instead of params, for callers that already hold a collection.
        /// </summary>
        IEnumerable<string> GetPermissionsForRoles(IEnumerable<string> roles);
    }
}
