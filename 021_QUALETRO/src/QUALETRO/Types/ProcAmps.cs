namespace QUALETRO.Types
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    using ServiceStack;

    using Utilities;

    /// <summary>
    /// Processing Amplifiers parameters
    /// </summary>
    [DataContract]
    [Api(Description = "Processing Amplifiers parameters.")]
    public class ProcAmps : IEquatable<ProcAmps>, IDeepCloneable
    {
        /// <summary>
        /// Brightness = Luminance Intensity (black level).  
        /// Expected range is from 0 to 1000, default is 500
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Brightness", Description = "The Luminance intensity (black level). The range is from 0 to 1000, with a default of 500.")]
        public int Brightness { get; set; } = 500;

        /// <summary>
        /// Contrast = The relative difference between higher 
        /// and lower intensity luminance.  
        /// </summary>
        /// <remarks>
        /// It is preferable for customers
        /// to apply both Brightness and Contrast corrections in 
        /// the image analog front end (AFE) either before or 
        /// within the camera, so that image contents can be 
        /// captured as completely as possible, avoiding loss of 
        /// details due to ADC quantization. If this is not doable, 
        /// image processing software can also correct these two 
        /// parameters via digital adjustments; however, it is 
        /// important for the customer to understand the subtle 
        /// image content loss first before applying Brightness and 
        /// Contrast corrections via digital means.  Moreover, 
        /// further and extensive digital image processing can be 
        /// computationally intensive and expensive and may still 
        /// cause artifacts and image distortion.  In perhaps most 
        /// cases, it is generally preferable for a customer to 
        /// invest a little more into the camera design (both 
        /// analog front end and digital processing portions) to 
        /// better capture and deliver image data.  As a caution, 
        /// high digital gains can reveal other image quality problems 
        /// such as color artifacts, noise, jaggedness, etc.
        /// Expected range is from 0 to 1000, default is 500.
        /// </remarks>
        [DataMember]
        [ApiMember(Name = "Contrast", Description = "The relative difference between higher and lower intensity luminance. The range is from 0 to 1000, with a default of 500.")]
        public int Contrast { get; set; } = 500;

        /// <summary>
        /// Hue = The phase relationship of the chrominance components. 
        /// Expected range is 0 to 360 degrees, default is 0 degrees
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Hue", Description = "The phase relationship of the chrominance components in degrees. The range is from 0 to 360, with a default of 0 degrees.")]
        public int Hue { get; set; } = 0;

        /// <summary>
        /// Saturation = Color Intensity. 
        /// Expected range is from 0 to 1000, default is 500
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Saturation", Description = "The color intensity. The range is from 0 to 1000, with a default of 500.")]
        public int Saturation { get; set; } = 500;

        /// <summary>
        /// Two references to the same instance, or two nulls, count as equal before any field is
        /// read.
        /// </summary>
        public static bool operator ==(ProcAmps left, ProcAmps right)
        {
            if (ReferenceEquals(left, right))
                return true;

            // A single null side is unequal; this keeps Equals from being called on a null
            // reference.
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(ProcAmps left, ProcAmps right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj) =>
            this.Equals(obj as ProcAmps);

        /// <summary>
        /// Values match only when all four amplifier settings match and both sides have the same
        /// runtime type, so a subclass is never equal to a base instance.
        /// </summary>
        public bool Equals(ProcAmps other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (this.GetType() != other.GetType())
                return false;

            return Hue == other.Hue &&
                   Brightness == other.Brightness &&
                   Contrast == other.Contrast &&
                   Saturation == other.Saturation;
        }

        /// <summary>
        /// The hash rotates the running value left by two bits before adding each field, so that
        /// field order affects the result. Equal objects give equal hashes because the same four
        /// fields are used as in Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = this.Hue.GetHashCode();
            // Rotating left by two bits moves the top two bits to the bottom, so no bits are lost
            // on overflow. The sums wrap around silently in an unchecked context.
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.Brightness.GetHashCode();
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.Contrast.GetHashCode();
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.Saturation.GetHashCode();

            return hashCode;
        }

        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "Brightness = {0}, Contrast = {1}, Hue = {2}, Saturation = {3}",
                this.Brightness,
                this.Contrast,
                this.Hue,
                this.Saturation);
        }

        /// <summary>
        /// All the fields are ints, so copying each one field by field gives a fully independent
        /// copy.
        /// </summary>
        public virtual object DeepClone()
        {
            return new ProcAmps
            {
                Brightness = this.Brightness,
                Contrast = this.Contrast,
                Hue = this.Hue,
                Saturation = this.Saturation
            };
        }
    }
}
