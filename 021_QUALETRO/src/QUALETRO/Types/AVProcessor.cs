using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;
using ServiceStack.DataAnnotations;

namespace QUALETRO.Types
{
    /// <summary>
    /// The hub of the graph: takes video and audio sources in and feeds encoders or local video
    /// outputs.
    /// </summary>
    [DataContract]
    public class AVProcessor : ModuleBase<AVProcessorSettings>, IInModules, IOutModules, IEquatable<AVProcessor>
    {
        public AVProcessor() : base()
        {
            // Both lists start empty so callers can add connections without null checks.
            Ins = new System.Collections.Generic.List<IModule>();
            Outs = new System.Collections.Generic.List<IModule>();
        }
        #region IModule implementation

        [DataMember]
        public List<IModule> Ins { get; set; }

        [DataMember]
        public List<IModule> Outs { get; set; }

        #endregion

        #region == & != operators

        public static bool operator ==(AVProcessor left, AVProcessor right)
        {
            // Check for ReferenceEquals first because this is going to be used
            // most often, and will save time.
            if (ReferenceEquals(left, right))
                return true;

            if ((null == left) || (null == right))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(AVProcessor left, AVProcessor right)
        {
            return !(left == right);
        }

        #endregion

        #region Object override methods & interface

        public override bool Equals(object obj)
        {
            // If parameter is null, return false
            // Optimization for a common success case.
            // If run-time types are not exactly the same, return false.
            // Return true if the fields match:
            return Equals(obj as AVProcessor);
        }

        public override bool Equals(IModule other)
        {
            // If parameter is null, return false
            if (other is null)
                return false;
            // Optimization for a common success case.
            if (ReferenceEquals(this, other))
                return true;
            // If run-time types are not exactly the same, return false.
            if (GetType() != other.GetType())
                return false;
            // Return true if the fields match:
            return Equals(other as AVProcessor);
        }

        /// <summary>
        /// Only base state is compared; the Ins and Outs lists do not affect equality.
        /// </summary>
        public bool Equals(AVProcessor other)
        {
            if (other is null)
                return false;

            // Optimization for a common success case.
            if (ReferenceEquals(this, other))
                return true;

            // If run-time types are not exactly the same, return false.
            if (GetType() != other.GetType())
                return false;

            // Return true if the fields match:
            return (base.Equals(other));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #region IDeepCloneable implementation

        public override string ToString()
        {
            // The lists may be null, so the counts fall back to 0.
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, ", {0} Inputs : {1}, {2} Outputs : {3}", Ins?.Count ?? 0, FormatIDsFromModuleCollection(Ins), Outs?.Count ?? 0, FormatIDsFromModuleCollection(Outs));
        }

        public override object DeepClone()
        {
            // Goes through the base clone helper only; the copy keeps its own empty lists.
            return DeepClone(new AVProcessor());
        }

        #endregion

        #region Connection validation

        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            switch (endPoint)
            {
                case ModuleEndpoint.In: // Raw video or audio stream from an AVProcessorSource
                    return (moduleType == typeof(VideoProcessorSource)) || (moduleType == typeof(AudioProcessorSource));
                case ModuleEndpoint.Out: // Can either connect to encoders or local video ouptuts (which are raw and hence do not need any expensive encoders).
                    // LocalVideoOutput is matched by its simple type name rather than by type, so
                    // any type with that name passes.
                    return (moduleType == typeof(Encoder)) || moduleType.Name == "LocalVideoOutput";
                default: // Nothing else connects to anything, 
                    return false;
            }
        }

        #endregion
    }
}
