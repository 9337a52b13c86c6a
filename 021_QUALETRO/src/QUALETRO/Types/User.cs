/*
 * Describes an account as a name, two role flags and an ordered permission list, exposed as a data
 * contract with ServiceStack API metadata. The constructor sets Name to empty and Permissions to
 * an empty list, and Equals and GetHashCode depend on those values not being null. Two users are
 * equal only if they have the same permissions in the same order.
 */
namespace QUALETRO.Types
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using ServiceStack;

    [DataContract]
    [Api("User defintion and identification.")]
    public class User
    {
        /// <summary>
        /// Keeps Name and Permissions non-null so Equals and GetHashCode can dereference them.
        /// </summary>
        public User() 
        {
            this.Name = string.Empty;
            this.Permissions = new List<UserPermissions>();
        }

        [DataMember]
        [ApiMember(Name = "Name", Description = "The user name.", IsRequired = true)]
        public string Name { get; set; }

        [DataMember]
        [ApiMember(Name = "IsAdmin", Description = "Boolean value indicating whether or not the user has the Admin role.", IsRequired = true)]
        public bool IsAdmin { get; set; }

        [DataMember]
        [ApiMember(Name = "IsDefaultAdmin", Description = "Boolean value indicating whether or not the user has the Default Admin role.", IsRequired = true)]
        public bool IsDefaultAdmin { get; set; }

        [DataMember]
        [ApiMember(Name = "Permissions", Description = "List of permissions for this user.", IsRequired = true, AllowMultiple = true)]
        [ApiAllowableValues("Permissions", typeof(UserPermissions))]
        public List<UserPermissions> Permissions { get; set; }

        public static bool operator ==(User left, User right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;

            return left.Equals(right);
        }

        public static bool operator !=(User left, User right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as User);
        }

        public bool Equals(User other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Runtime types must match exactly, so a derived instance never equals a base User.
            if (GetType() != other.GetType()) return false;
            // Name is compared ordinally. Permissions goes through SequenceEqual, so [A, B] and
            // [B, A] differ, and a null list on either side throws ArgumentNullException.
            if (Name != other.Name ||
                IsAdmin != other.IsAdmin ||
                IsDefaultAdmin != other.IsDefaultAdmin ||
                !Permissions.SequenceEqual(other.Permissions))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the permissions in list order, which matches the order-sensitive Equals. Unlike
        /// Equals it tolerates a null list, but Name must not be null.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Name.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + IsAdmin.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + IsDefaultAdmin.GetHashCode();
            if (Permissions != null)
            {
                foreach (UserPermissions permission in Permissions)
                {
                    hash = (hash << 2 | hash >> (32 - 2)) + permission.GetHashCode();
                }
            }

            return hash;
        }
    }
}
