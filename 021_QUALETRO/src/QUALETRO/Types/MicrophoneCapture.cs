/*
 * Represents a microphone capture module: a ModuleBase carrying MicrophoneCaptureSettings, plus a
 * port index and a list of downstream modules. Equality, hashing and cloning build on the base
 * class's versions and add only PortIndex, so the Outs list takes no part in Equals or
 * GetHashCode. CanConnect limits its outputs to audio processor sources and analog audio outputs.
 */
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class MicrophoneCapture : ModuleBase<MicrophoneCaptureSettings>, IOutModules, IEquatable<MicrophoneCapture>
    {
        public MicrophoneCapture()
        {
            // Starts with an empty output list, so ToString can count and format it from the
            // start.
            Outs = new List<IModule>();
        }

        [DataMember]
        public int PortIndex { get; set; }
        [DataMember]
        public List<IModule> Outs { get; set; }

        public static bool operator ==(MicrophoneCapture left, MicrophoneCapture right)
        {
            // check if both parameter references are the same value
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // check if either of the parameters is null
            if (left is null || right is null)
            {
                return false;
            }

            // since this works, we can invoke by simply calling op_equals on the first operand.
            return left.Equals(right);
        }

        public static bool operator !=(MicrophoneCapture left, MicrophoneCapture right)
        {
            // return just the opposite of the overloaded == operator for complete API compatibility.
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MicrophoneCapture);
        }

        /// <summary>
        /// Overrides the base comparison on IModule. After the null, reference and exact-type
        /// checks it hands off to the typed Equals, so both routes give the same answer.
        /// </summary>
        public override bool Equals(IModule other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            return Equals(other as MicrophoneCapture);
        }

        public bool Equals(MicrophoneCapture other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // Combines the base comparison with PortIndex; Outs is not compared, so two captures
            // wired to different modules can still be equal.
            return base.Equals(other) &&
                this.PortIndex == other.PortIndex;
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            // Mixes PortIndex into the base hash with the same shift-OR-add step used elsewhere
            // and leaves Outs out, matching Equals.
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.PortIndex.GetHashCode();

            return hashCode;
        }

        public override string ToString()
        {
            // A null Outs list prints a count of 0.
            return base.ToString() + string.Format(System.Globalization.CultureInfo.InvariantCulture,
                ", Port index = {0}, {1} Outputs: {2}",
                this.PortIndex, Outs?.Count.ToString() ?? "0", FormatIDsFromModuleCollection(Outs));
        }

        public override object DeepClone()
        {
            return DeepClone(new MicrophoneCapture());
        }

        /// <summary>
        /// True only for the Out endpoint paired with an AudioProcessorSource or AnalogAudioOutput
        /// target type; any other endpoint or type gives false.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            return endPoint == ModuleEndpoint.Out && endPoint != ModuleEndpoint.None &&
                (moduleType == typeof(AudioProcessorSource) || moduleType == typeof(AnalogAudioOutput));
        }

        protected MicrophoneCapture DeepClone(MicrophoneCapture obj)
        {
            if (obj == null)
            {
                return null;
            }

            // The base copies its own members into obj first; this overload then adds only
            // PortIndex.
            base.DeepClone(obj);

            obj.PortIndex = this.PortIndex;

            return obj;

        }
    }
}
