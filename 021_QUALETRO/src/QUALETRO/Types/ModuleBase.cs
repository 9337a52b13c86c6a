using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using ServiceStack;

namespace QUALETRO.Types
{
    /// <summary>
    /// Base class for all modules. Each module must implement the <see cref="IModule"/> interface in order to
    /// be accepted by an encoder.
    /// </summary>
    [DataContract]
    [Api("Base Module class.")]
    public abstract class ModuleBase<TSettings> : IModule, IDeepCloneable, IEquatable<IModule>, IEquatable<ModuleBase<TSettings>>
        where TSettings: class, IDeepCloneable, new()
    {
        public abstract object DeepClone();
        public abstract bool CanConnect(ModuleEndpoint endPoint, Type moduleType);

        public ModuleBase()
        {
            // Each new module gets a fresh identifier; DeepClone copies it, so a clone keeps the
            // source ID.
            ModuleID = Guid.NewGuid();
            // The new() constraint lets the base build default settings, so Settings starts
            // non-null.
            Settings = new TSettings();
        }

        /// <inheritdoc />
        [DataMember]
        [ApiMember(Name = "ModuleID", Description = "Module globally unique identifier (GUID).")]
        public Guid ModuleID { get; set; }

        /// <summary>
        /// Module settings.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Settings", Description = "Module settings.")]
        public TSettings Settings { get; set; }

        /// <summary>
        /// Utility function to format a list of module IDs e.g. used in module connections.
        /// </summary>
        /// <param name="collection">Module collection.</param>
        /// <returns>String containing ToString() data of each module.</returns>
        protected static string FormatIDsFromModuleCollection(IEnumerable<IModule> collection)
        {
            // Produces "[id1, id2]" for items and "[]" for both a null and an empty collection.
            string result = string.Empty;

            if (collection != null)
            {
                foreach (IModule module in collection)
                {
                    if (result.Length != 0)
                    {
                        result += ", ";
                    }
                    else
                    {
                        result = "[";
                    }
                    result += module.ModuleID.ToString();
                }
                if (result.Length > 0)
                {
                    result += "]";
                }
                else
                {
                    result = "[]";
                }
            }
            else
            {
                result = "[]";
            }

            return result;
        }

        /// <inheritdoc />
        public static bool operator ==(ModuleBase<TSettings> left, ModuleBase<TSettings> right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (left is null || right is null)
                return false;

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(ModuleBase<TSettings> left, ModuleBase<TSettings> right) => !(left == right);

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as ModuleBase<TSettings>);

        /// <inheritdoc />
        public virtual bool Equals(IModule other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Exact type match before the cast, so the cast below cannot yield null for a non-null
            // argument.
            if (GetType() != other.GetType())
                return false;

            return Equals(other as ModuleBase<TSettings>);
        }

        /// <inheritdoc />
        public bool Equals(ModuleBase<TSettings> other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // Settings is dereferenced without a null check, so a module whose Settings was set to
            // null throws here, while GetHashCode and ToString allow null.
            return ModuleID == other.ModuleID && Settings.Equals(other.Settings);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var result = ModuleID.GetHashCode();
            // Adds the settings hash after a two-bit rotate; null settings add 0.
            result = result.RotateLeft(2) + (Settings?.GetHashCode() ?? 0);

            return result;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "ID = {0}, Settings = [{1}]",
                ModuleID, Settings?.ToString() ?? "Missing!");
        }

        /// <summary>
        /// Helper function commonly used in implementing of DeepClone method in derived classes
        /// designed to reduce amount of manually implemented code.
        /// </summary>
        /// <param name="obj">Pre-instanced object to copy data to.</param>
        /// <returns>A copy of the class.</returns>
        protected ModuleBase<TSettings> DeepClone(ModuleBase<TSettings> obj)
        {
            // Returns null when no target is given; otherwise the target is filled and returned
            // for chaining.
            if (obj == null) return null;

            obj.ModuleID = ModuleID;
            // The settings are cloned, so the copy never shares a Settings instance with the
            // source.
            obj.Settings = Settings?.DeepClone() as TSettings;

            return obj;
        }
    }
}
