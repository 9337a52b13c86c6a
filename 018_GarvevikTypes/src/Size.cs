/*
 * Holds an integer width and height with value semantics, serialized under tags 1 and 2. Equality,
 * hashing and cloning all use both values. ToString prints them as "WxH" followed by a line break.
 * VideoMode appends that text without adding a break of its own.
 */
using System;

using ProtoBuf;

namespace Garvevik.Types
{
    [ProtoBuf.ProtoContractAttribute()]
    [System.Serializable()]
    public class Size : System.IEquatable<Size> , Matrox.Utilities.IDeepCloneable
    {
        #region Constructors

        public Size()
        {
        }

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        #endregion // Constructors

        #region Properties

        [ProtoBuf.ProtoMemberAttribute(1)]
        public int Width {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public int Height {
            get;
            set;
        }

        #endregion // Properties

		#region Public Methods

		public static bool operator ==(Size left, Size right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(Size left, Size right)
        {
            return !(left == right);
        }

        /// <summary>
        /// The is test rejects null and other types before the typed overload runs. The result
        /// matches calling the typed Equals directly, which also returns false for null.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return (obj is Size) && Equals(obj as Size);
        }

        public bool Equals(Size other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // An exact type match is required, so a derived instance never equals a base one with
            // the same dimensions.
            if (GetType() != other.GetType())
                return false;

            return (Width == other.Width) &&
                   (Height == other.Height);
        }

        public override int GetHashCode()
        {
            int hash = 17;

            // For 1920 by 1080 the steps give 17*23+1920 = 2311, then 2311*23+1080 = 54233.
            // Swapping width and height gives a different hash.
            hash = hash * 23 + Width.GetHashCode();
            hash = hash * 23 + Height.GetHashCode();

            return hash;
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            // A 1920 by 1080 size prints as "1920x1080" followed by a line break. Callers that
            // embed this text get the line end from here.
            builder.AppendFormat("{0}x{1}", Width, Height).AppendLine();

            return builder.ToString();
        }
        #endregion // Public Methods

        #region Deep Cloning

        public virtual object DeepClone()
        {
            return DeepClone(new Size());
        }

        /// <summary>
        /// Copies both dimensions into obj and returns it, and a null obj yields null. VideoMode
        /// calls the public DeepClone to copy its frame size through this method.
        /// </summary>
        protected Size DeepClone(Size obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.Width = Width;
            obj.Height = Height;
            
            return obj;
        }
        #endregion
    }
}
