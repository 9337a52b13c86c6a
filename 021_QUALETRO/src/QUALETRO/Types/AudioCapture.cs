using System;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;
using ServiceStack.DataAnnotations;

namespace QUALETRO.Types
{
    /// <summary>
    /// A capture module: it has no input and fans its audio out to any number of downstream
    /// modules.
    /// </summary>
    [DataContract]
    public class AudioCapture : ModuleBase<AudioCaptureSettings>, IOutModules, IEquatable<AudioCapture>
    {
        public AudioCapture() : base()
        {
            // Starts with an empty list so callers can add outputs without a null check.
            Outs = new System.Collections.Generic.List<IModule>();
        }
        #region IModule implementation

        [DataMember]
        public int PortIndex { get; set; }

        [DataMember]
        public System.Collections.Generic.List<IModule> Outs { get; set; }

        #endregion

        #region == & != operators

        /// <summary>
        /// Two nulls compare equal through the reference check; one null against an object is
        /// unequal.
        /// </summary>
        public static bool operator ==(AudioCapture left, AudioCapture right)
        {
            // Check for ReferenceEquals first because this is going to be used
            // most often, and will save time.
            if (ReferenceEquals(left, right))
                return true;

            // Uses the == on object here, so this does not recurse into this operator.
            if ((null == left) || (null == right))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(AudioCapture left, AudioCapture right)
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
            return Equals(obj as AudioCapture);
        }

        /// <summary>
        /// Module-level equality is the same as typed equality, so graph code comparing IModule
        /// values gets the same answer.
        /// </summary>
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
            return Equals(other as AudioCapture);
        }

        /// <summary>
        /// Outs is not compared, so two captures on the same port with different connections count
        /// as equal.
        /// </summary>
        public bool Equals(AudioCapture other)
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
            return (base.Equals(other)) && (PortIndex == other.PortIndex);
        }

        public override int GetHashCode()
        {
            // Hashes only the port index; modules that differ only in base state share a bucket,
            // which is allowed because equal modules always have the same port.
            return PortIndex.GetHashCode();
        }

        #endregion

        #region IDeepCloneable implementation

        public override string ToString()
        {
            // Outs may be null after deserialization, so the count falls back to "0".
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, ", Port index = {0}, {1} Outputs: {2}", PortIndex, Outs?.Count.ToString() ?? "0", FormatIDsFromModuleCollection(Outs));
        }

        public override object DeepClone()
        {
            return DeepClone(new AudioCapture());
        }

        #endregion

        #region Connection validation

        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            // Only processing sources and analog outputs may take a capture's audio.
            if (endPoint == ModuleEndpoint.Out) // Output endpoints connect to audio processor sources or analog audio outputs.
                return moduleType == typeof(AudioProcessorSource) || moduleType == typeof(AnalogAudioOutput);
            return false; // Nothing connects to a capture's input.
        }

        #endregion

        #region Helper DeepClone

        /// <summary>
        /// Fills a caller-supplied instance so subclasses can clone into their own type; PortIndex
        /// is copied after the base state.
        /// </summary>
        protected AudioCapture DeepClone(AudioCapture obj)
        {
            if (obj is null)
                return null;

            // Copies the base module state first; Outs is not copied here.
            base.DeepClone(obj);

            obj.PortIndex = PortIndex;

            return obj;
        }

        #endregion

    }
}
