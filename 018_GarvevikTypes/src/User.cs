/*
 * Holds a user name and a role under protobuf member tags 1 and 2, with the constructor setting
 * the name to empty. The type defines no equality, hashing or cloning, so instances compare by
 * reference.
 */
using ProtoBuf;

namespace Garvevik.Types
{
    public class User
    {
        #region Constructors

        public User()
        {
            this.Username = string.Empty;
        }

        #endregion // Constructors

        #region Properties

        [ProtoBuf.ProtoMemberAttribute(1)]
        public string Username
        {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public UserRole Role
        {
            get;
            set;
        }

        #endregion // Properties
    }
}
