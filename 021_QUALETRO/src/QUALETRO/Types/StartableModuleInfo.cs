namespace QUALETRO.Types
{
    using System;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    using ServiceStack;

    using QUALETRO.Types.Utilities;

    /// <summary>
    /// Information class about startable module.
    /// </summary>
    [DataContract]
    public class StartableModuleInfo : IEquatable<StartableModuleInfo>, IDeepCloneable
    {
        /// <summary>
        /// Gets or sets value of the associated module ID.
        /// </summary>
        [DataMember]
        public Guid ModuleID { get; set; }

        /// <summary>
        /// Gets or sets value of the associated module type.
        /// </summary>
        [DataMember]
        public string ModuleType { get; set; }

        /// <summary>
        /// Gets or sets value of the associated module name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets value of the startable module action.
        /// </summary>
        [DataMember]
        public UserAction UserAction { get; set; }

        public static bool operator ==(StartableModuleInfo left, StartableModuleInfo right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(StartableModuleInfo left, StartableModuleInfo right)
        {
            return !(left == right);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj) =>
            this.Equals(obj as StartableModuleInfo);

        /// <inheritdoc/>
        public bool Equals(StartableModuleInfo other)
        {
            // The == used here resolves to the overloaded operator, which returns false for null
            // without recursing.
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (GetType() != other.GetType()) return false;

            return ModuleID == other.ModuleID &&
                ModuleType == other.ModuleType &&
                Name == other.Name &&
                this.UserAction == other.UserAction;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hashCode = ModuleID.GetHashCode();
            // The ?? binds looser than +. A null ModuleType therefore makes the whole expression
            // null, so the rotated running hash is dropped and the value resets to 0.
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + ModuleType?.GetHashCode() ?? 0;
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + Name?.GetHashCode() ?? 0;
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + UserAction.GetHashCode();

            return hashCode;
        }

        /// <inheritdoc/>
        public StartableModuleInfo DeepClone(StartableModuleInfo obj)
        {
            obj.ModuleID = this.ModuleID;
            obj.ModuleType = this.ModuleType;
            obj.Name = this.Name;
            obj.UserAction = this.UserAction;

            return obj;
        }

        public virtual object DeepClone()
        {
            return DeepClone(new StartableModuleInfo());
        }
    }
}
