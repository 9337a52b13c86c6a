using System.Collections.Generic;
using ProtoBuf;

namespace Garvevik.Device.Types
{
    /// <summary>
    /// The saved user accounts of the device.
    /// </summary>
    [ProtoContract]
    public class UserRepository
    {
        public UserRepository()
        {
            Users = new List<UserCredential>();
        }

        [ProtoMember(1)]
        public List<UserCredential> Users { get; set; }
    }
}
