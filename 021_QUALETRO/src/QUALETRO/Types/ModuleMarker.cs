/*
 * Carries only a module's ModuleID and type name through serialization. Connecting and cloning
 * throw, and equality holds only between ModuleMarker instances with the same ModuleID.
 */
using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class ModuleMarker : IModule
    {
        private const string NotImplementedMessage =
            "ModuleMarker isn't intended to be used outside the serialization process. Replace with the actual module with the same ModuleID before use.";

        /// <inheritdoc />
        [DataMember]
        public Guid ModuleID { get; set; }

        [DataMember]
        public string ModuleType { get; set; }

        public bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            // Throws on every call, whatever the arguments.
            throw new NotImplementedException(NotImplementedMessage);
        }

        public object DeepClone()
        {
            throw new NotImplementedException(NotImplementedMessage);
        }

        public bool Equals(IModule other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // ModuleType is ignored, and the earlier type check means a marker never equals a real
            // module with the same ID.
            return ModuleID == other.ModuleID;
        }
    }
}
