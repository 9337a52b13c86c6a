using System;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;
using ServiceStack.DataAnnotations;

namespace QUALETRO.Types
{
    /// <summary>
    /// Carries one capture's audio into the AV processor: one input, one output.
    /// </summary>
    [DataContract]
    public class AudioProcessorSource : ModuleBase<AudioProcessorSourceSettings>, IInModule, IOutModule, IEquatable<AudioProcessorSource>
    {
        public AudioProcessorSource() : base()
        {
        }
        #region IModule implementation

        [DataMember]
        public IModule In { get; set; }

        [DataMember]
        public IModule Out { get; set; }

        #endregion

        #region == & != operators

        public static bool operator ==(AudioProcessorSource left, AudioProcessorSource right)
        {
            // Check for ReferenceEquals first because this is going to be used
            // most often, and will save time.
            if (ReferenceEquals(left, right))
                return true;

            if ((null == left) || (null == right))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(AudioProcessorSource left, AudioProcessorSource right)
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
            return Equals(obj as AudioProcessorSource);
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
            return Equals(other as AudioProcessorSource);
        }

        /// <summary>
        /// Only base state is compared; In and Out connections do not affect equality.
        /// </summary>
        public bool Equals(AudioProcessorSource other)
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
            // Uses the base hash, in line with Equals comparing only base state.
            return base.GetHashCode();
        }

        #endregion

        #region IDeepCloneable implementation

        public override string ToString()
        {
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, ", Input = {0}, Output = {1}", In?.ModuleID.ToString() ?? "None", Out?.ModuleID.ToString() ?? "None");
        }

        /// <summary>
        /// The base-type clone helper is used, so In and Out are not set on the copy.
        /// </summary>
        public override object DeepClone()
        {
            return DeepClone(new AudioProcessorSource());
        }

        #endregion

        #region Connection validation

        /// <summary>
        /// The input must come from a capture module and the output must go to an AVProcessor.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            switch (endPoint)
            {
                case ModuleEndpoint.In: // Audio within the system.
                    return (moduleType == typeof(AudioCapture)) || (moduleType == typeof(AnalogAudioCapture)) || (moduleType == typeof(MicrophoneCapture));
                case ModuleEndpoint.Out:
                    return moduleType == typeof(AVProcessor);
                default:
                    return false;
            }
        }

        #endregion
    }
}
