using System;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;
using ServiceStack.DataAnnotations;

namespace QUALETRO.Types
{
    /// <summary>
    /// An output port that plays audio from a capture module. It has a single input and no outputs.
    /// </summary>
    [DataContract]
    public class AnalogAudioOutput : ModuleBase<AnalogAudioOutputSettings>, IInModule, IEquatable<AnalogAudioOutput>
    {
        public AnalogAudioOutput() : base()
        {
        }

        #region IModule implementation

        [DataMember]
        public int PortIndex { get; set; }

        [DataMember]
        public IModule In { get; set; }

        #endregion

        #region == & != operators

        public static bool operator ==(AnalogAudioOutput left, AnalogAudioOutput right)
        {
            // Check for ReferenceEquals first because this is going to be used
            // most often, and will save time.
            if (ReferenceEquals(left, right))
                return true;

            if ((null == left) || (null == right))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(AnalogAudioOutput left, AnalogAudioOutput right)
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
            return Equals(obj as AnalogAudioOutput);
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
            return Equals(other as AnalogAudioOutput);
        }

        /// <summary>
        /// In is not compared; equality rests on base state and port index.
        /// </summary>
        public bool Equals(AnalogAudioOutput other)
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
            // Hashes only the port index, which equal outputs always share.
            return PortIndex.GetHashCode();
        }

        #endregion

        #region IDeepCloneable implementation

        public override string ToString()
        {
            // An unconnected output shows "none" for its input.
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, ", Port index = {0}, Input: {1}", PortIndex, In?.ModuleID.ToString() ?? "none");
        }

        public override object DeepClone()
        {
            return DeepClone(new AnalogAudioOutput());
        }

        #endregion

        #region Connection validation

        /// <summary>
        /// Only capture modules may feed an analog output; passing Out always returns false.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            switch (endPoint)
            {
                case ModuleEndpoint.In: // Audio within the system.
                    return (moduleType == typeof(AudioCapture)) || (moduleType == typeof(AnalogAudioCapture)) || (moduleType == typeof(MicrophoneCapture));
                default: // Nothing connects to an output.
                    return false;
            }
        }

        #endregion

        #region Helper DeepClone

        /// <summary>
        /// Copies base state and port index into the given instance; In is not copied, so a clone
        /// starts unconnected.
        /// </summary>
        protected AnalogAudioOutput DeepClone(AnalogAudioOutput obj)
        {
            if (obj is null)
                return null;

            base.DeepClone(obj);

            obj.PortIndex = PortIndex;

            return obj;
        }

        #endregion
    }
}
