/*
 * Holds the output format an AV processor is set to use: frame size, pixel format, frame rate,
 * background colour and an input flag. It is a data-contract object with value equality and deep
 * copying. The == and != operators defer to Equals, which compares all five members. GetHashCode
 * mixes the same five members. DeepClone builds a fresh instance and fills it through a protected
 * overload that a subclass can call with an instance of its own type.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class AVProcessorSettings : IEquatable<AVProcessorSettings>, IDeepCloneable
    {
        /// <summary>
        /// A new instance describes a 1920×1080 frame at 60/1 frames per second, with YUV 4:2:0
        /// 8-bit pixels, an opaque black background (alpha 255) and the input flag off.
        /// </summary>
        public AVProcessorSettings()
        {
            FrameSize = new Size() { Width = 1920, Height = 1080 };
            PixelFormat = PixelFormat.YUV420_8bits;
            BackgroundColor = new ArgbPixel { Red = 0, Green = 0, Blue = 0, Alpha = 255 };
            FrameRate = new FrameRate() { Numerator = 60, Denominator = 1 };
            InputFailSafe = false;
        }

        [DataMember]
        public Size FrameSize { get; set; }
        [DataMember]
        public PixelFormat PixelFormat { get; set; }
        [DataMember]
        public FrameRate FrameRate { get; set; }
        [DataMember]
        public ArgbPixel BackgroundColor { get; set; }
        /// <summary>
        /// IsRequired = false lets a serialized payload leave this member out; it then reads as
        /// false, which is also the constructor default.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool InputFailSafe { get; set; }

        public static bool operator ==(AVProcessorSettings left, AVProcessorSettings right)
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

        public static bool operator !=(AVProcessorSettings left, AVProcessorSettings right)
        {
            // return just the opposite of the overloaded == operator for complete API compatibility.
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AVProcessorSettings);
        }

        public bool Equals(AVProcessorSettings other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The exact-type check stops a subclass instance from comparing equal to a base
            // instance, so equality stays symmetric.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // Size, ArgbPixel and FrameRate are compared with their own types' == operators, not
            // by reference here.
            return this.FrameSize == other.FrameSize &&
                this.PixelFormat == other.PixelFormat &&
                this.BackgroundColor == other.BackgroundColor &&
                this.FrameRate == other.FrameRate &&
                this.InputFailSafe == other.InputFailSafe;
        }

        public override int GetHashCode()
        {
            int hashCode = this.FrameSize?.GetHashCode() ?? 0;
            // Each step shifts the running hash left two bits, ORs in its top bits via >> 30, and
            // adds the next member's hash; a null reference member adds 0.
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.PixelFormat.GetHashCode();
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + (this.BackgroundColor?.GetHashCode() ?? 0);
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + (this.FrameRate?.GetHashCode() ?? 0);
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.InputFailSafe.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            // Invariant culture keeps the text the same in every locale, and null members print
            // placeholders instead of throwing.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "Frame size = {0}, Pixel format = {1}, Background color = {2}, Frame rate = {3}, Input always active {4}",
                this.FrameSize?.ToString() ?? "None!", this.PixelFormat, this.BackgroundColor?.ToString() ?? "None",
                this.FrameRate?.ToString() ?? "Not specified", this.InputFailSafe);
        }

        public virtual object DeepClone()
        {
            // The copying is done by the protected overload, so a subclass can override this
            // method and pass an instance of its own type.
            return DeepClone(new AVProcessorSettings());
        }

        protected AVProcessorSettings DeepClone(AVProcessorSettings obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Reference members get copies from their own DeepClone instead of shared references;
            // a null member stays null.
            obj.FrameSize = this.FrameSize?.DeepClone() as Size;
            obj.PixelFormat = this.PixelFormat;
            obj.BackgroundColor = this.BackgroundColor?.DeepClone() as ArgbPixel;
            obj.FrameRate = this.FrameRate?.DeepClone() as FrameRate;
            obj.InputFailSafe = this.InputFailSafe;

            return obj;
        }
    }
}
