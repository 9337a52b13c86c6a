/*
 * Protobuf contract for a user account: credential hashes, salt, display name and role.
 */
using ProtoBuf;
using Garvevik.Types;

namespace Garvevik.Device.Types
{
    [ProtoContract]
    public class UserCredential
    {
        /// <summary>
        /// The ProtoMember numbers form the wire format, so renumbering or reusing them breaks
        /// reading previously serialized data.
        /// </summary>
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public string UserName { get; set; }

        [ProtoMember(3)]
        public string PasswordHash { get; set; }

        [ProtoMember(4)]
        public string Salt { get; set; }

        [ProtoMember(5)]
        public string DigestHa1Hash { get; set; }

        [ProtoMember(6)]
        public string DisplayName { get; set; }

        [ProtoMember(7)]
        public UserRole Role { get; set; }
    }
}
