using System;
using Matrox.Utilities;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// Special cases settings that would be in a command line with e1 and can't be exposed in the setttings class.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class DeviceSettingsExtraData : IDeepCloneable
    {
        /// <summary>
        /// Construct an instance of the class
        /// </summary>
        public DeviceSettingsExtraData()
        {
        }

        /// <summary>
        /// Network Share Credentials
        /// </summary>
        [ProtoMember(1)]
        public Credentials NetworkShareCredentials { get; set; }

        #region IDeepCloneable Members
        /// <summary>
        /// Make sure all the nested objects are cloned instead of simply copied.
        /// </summary>
        /// <returns></returns>
        public virtual object DeepClone()
        {
            return this.DeepClone(new DeviceSettingsExtraData());
        }

        /// <summary>
        /// Make sure all nested objects are 'deep cloned' for a type.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected DeviceSettingsExtraData DeepClone(DeviceSettingsExtraData obj)
        {
            if (obj == null)
            { return null; }

            // With no source credentials the target's property is left as it was, which is null
            // for a fresh instance.
            if (NetworkShareCredentials != null)
            {
                // This is a separate Credentials object, so editing the clone's user name or
                // password leaves the source unchanged.
                obj.NetworkShareCredentials = NetworkShareCredentials.DeepClone() as Credentials;
            }

            return obj;
        }
        #endregion IDeepCloneable Members
    }
}
