using System;
using QUALETRO.Types;

namespace QUALETRO.WebServiceHost.Utils
{
    /// <summary>
    /// Converts between the UserPermissions of the web API and the permission names kept in the user
    /// database, which are the names of the enum values.
    /// </summary>
    public static class UserPermissionsConverter
    {
        /// <summary>
        /// A name that is no permission converts to Uninitialized.
        /// </summary>
        public static UserPermissions Convert(string permission)
        {
            UserPermissions value;
            if (Enum.TryParse(permission, out value) && Enum.IsDefined(typeof(UserPermissions), value))
            {
                return value;
            }

            return UserPermissions.Uninitialized;
        }

        public static string Convert(UserPermissions permission)
        {
            return permission.ToString();
        }
    }
}
