using System;
using System.Globalization;
using System.Runtime.Serialization;
using ServiceStack;

namespace QUALETRO.Types
{
    /// <summary>
    /// ARGB Pixel
    /// </summary>
	[DataContract]
    [Api(Description="ARGB Pixel description.")]
    public class ArgbPixel : IEquatable<ArgbPixel>, IDeepCloneable
    {
        /// <summary>
        /// Creates an ARGB Pixel.
        /// </summary>
        public ArgbPixel() : base()
        {
			const byte col = 0;
			Blue = col;
			Green = col;
			Red = col;
			// By default the pixel is opaque black: every colour component is 0 and Alpha is 255.
			Alpha = 255;
        }

        #region Public Properties

        /// <summary>
        /// Red color component.
        /// </summary>
        [DataMember]
        [ApiMember(Name="Red", Description="Red color component.")]
        public byte Red { get; set; }

        /// <summary>
        /// Green color component.
        /// </summary>
        [DataMember]
        [ApiMember(Name="Green", Description="Green color component.")]
        public byte Green { get; set; }
        
		/// <summary>
		/// Gets or sets the blue.
		/// </summary>
		/// <value>The blue.</value>
		[DataMember]
        [ApiMember(Name="Blue", Description="Blue color component.")]
        public byte Blue { get; set; }

        /// <summary>
        /// Alpha color transparency component. A value of 0 is fully transparent, while 255 is fully opaque.
        /// </summary>
        [DataMember]
        [ApiMember(Name="Alpha", Description="Alpha color transparency component. A value of 0 is fully transparent, while 255 is fully opaque.")]
        public byte Alpha { get; set; }
        #endregion

        #region Operators

        #region Equality

        /// <summary>
        /// Equals the specified left and right.
        /// </summary>
        /// <returns><c>true</c>, if specified left and right are equal, <c>false</c> otherwise.</returns>
        /// <param name="left">Left.</param>
        /// <param name="right">Right.</param>
        public static bool operator ==(ArgbPixel left, ArgbPixel right)
        {
            // Check for ReferenceEquals first to catch the case where both references are null.
            if (object.ReferenceEquals(left, right))
                return true;
            // Check for null before invoking the Equals method.
            if ((object)left == null || (object)right == null)
                return false;

            return left.Equals(right);
        }

        /// <summary>
        /// Not the specified left and right.
        /// </summary>
        /// <returns><c>true</c>, if specified left and right are not equal, <c>false</c> otherwise.</returns>
        /// <param name="left">Left.</param>
        /// <param name="right">Right.</param>
        public static bool operator !=(ArgbPixel left, ArgbPixel right)
        {
            return !(left == right);
        }
        #endregion
        #endregion

        #region Overrides

        #region Equality

        public override bool Equals(object obj)
        {
            return Equals(obj as ArgbPixel);
        }

        public bool Equals(ArgbPixel other)
        {
            if ((object)other == null) return false;
            if ((object)this == (object)other) return true;

            // An exact type check keeps a subclass instance from being equal to a plain ArgbPixel.
            if ((object)GetType() != (object)other.GetType()) return false;

            return 
                Blue == other.Blue &&
                Green == other.Green &&
                    Red == other.Red &&
                  Alpha == other.Alpha;
        }
        #endregion

        public override int GetHashCode()
        {
            // unchecked allows the additions to wrap around instead of throwing in a checked
            // build.
            unchecked
            {
                int hash = Blue.GetHashCode();
                // Each step rotates the running hash left by 2 bits before adding the next
                // component. For example B=1, G=2, R=3, A=4 gives ((1·4+2)·4+3)·4+4 = 112.
                hash = ((hash << 2) | (hash >> (32 - 2))) + Green.GetHashCode();
                hash = ((hash << 2) | (hash >> (32 - 2))) + Red.GetHashCode();
                hash = ((hash << 2) | (hash >> (32 - 2))) + Alpha.GetHashCode();

                return hash;
            }
        }

        public override string ToString()
        {
            // The components are printed in alpha, red, green, blue order with the invariant
            // culture, so the output does not change with the locale.
            return string.Format (
				CultureInfo.InvariantCulture, 
				"ArgbPixel = [{0}, {1}, {2}, {3}]",
				Alpha, Red, Green, Blue
			);
        }
        #endregion

        #region Public Methods
        public virtual object DeepClone()
        {
            // Every field is a byte, so a member-wise copy is enough for a deep clone; a subclass
            // must override this or it will clone into a base ArgbPixel.
            return new ArgbPixel()
            {
                Red   = this.Red,
                Green = this.Green,
                Blue  = this.Blue,
                Alpha = this.Alpha
            };
        }
        #endregion
    }
}
