using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;
using ServiceStack.DataAnnotations;

namespace QUALETRO.Types
{
    /// <summary>
    /// Takes one AV stream as input and fans encoded output out to recorders and streamers.
    /// </summary>
    [DataContract]
    public class Encoder : ModuleBase<EncoderSettings>, IInModule, IOutModules, IEquatable<Encoder>
    {
        public Encoder() : base()
        {
            // Starts with an empty list so callers can add outputs without a null check.
            Outs = new System.Collections.Generic.List<IModule>();
        }
        #region IModule implementation

        [DataMember]
        public IModule In { get; set; }

        [DataMember]
        public List<IModule> Outs { get; set; }

        #endregion

        #region == & != operators

        public static bool operator ==(Encoder left, Encoder right)
        {
            // Check for ReferenceEquals first because this is going to be used
            // most often, and will save time.
            if (ReferenceEquals(left, right))
                return true;

            if ((null == left) || (null == right))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(Encoder left, Encoder right)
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
            return Equals(obj as Encoder);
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
            return Equals(other as Encoder);
        }

        /// <summary>
        /// Only base state is compared; the In and Outs connections do not affect equality.
        /// </summary>
        public bool Equals(Encoder other)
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
            // In and Outs may be null, so the text falls back to "None" and "0".
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, ", Input = {0}, {1} Outputs: {2}", In?.ModuleID.ToString() ?? "None", Outs?.Count.ToString() ?? "0", FormatIDsFromModuleCollection(Outs));
        }

        public override object DeepClone()
        {
            // Goes through the base clone helper only; the copy keeps its own empty output list.
            return DeepClone(new Encoder());
        }

        #endregion

        #region Connection validation

        /// <summary>
        /// The input must come from an AVProcessor. Outputs are limited to Recorder and the listed
        /// closed Streamer types; any other settings type is refused.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            switch (endPoint)
            {
                case ModuleEndpoint.In: // AV stream from an AV processor
                    return moduleType == typeof(AVProcessor);
                case ModuleEndpoint.Out: // MPEG-4 stream "outputs" go to Recorders, lower-latency streams or custom outputs
                    return (moduleType == typeof(Recorder)) ||
                           (moduleType == typeof(Streamer<RTSPSettings>)) || (moduleType == typeof(Streamer<RTMPSettings>)) || (moduleType == typeof(Streamer<RTPSettings>)) ||
                            (moduleType == typeof(Streamer<SRTSettings>)) || (moduleType == typeof(Streamer<HLSSettings>)) || (moduleType == typeof(Streamer<MPEG2TSSettings>));
                default: // Nothing connects to an output.
                    return false;
            }
        }

        #endregion
    }
}
