using System;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;

namespace QUALETRO.Types
{
  /// <summary>
  /// Integer size in 2-dimensional space.
  /// </summary>
  [Serializable]
  [DataContract]
  [Api(Description="Integer size in 2-dimensional space.")]
  public class Size : IEquatable<Size>, IDeepCloneable
  {
    /// <summary>
    /// Gets or sets the width.
    /// </summary>
    [DataMember]
    [ApiMember(Name="Width", Description="Width in pixels.")]
    public int Width { get; set; }

    /// <summary>
    /// Gets or sets the height.
    /// </summary>
    [DataMember]
    [ApiMember(Name="Height", Description="Height in pixels.")]
    public int Height { get; set; }

    #region Operators
    /// <summary>
    /// Equality operator.
    /// </summary>
    /// <param name="left">Left object to compare.</param>
    /// <param name="right">Right object to compare.</param>
    /// <returns>Returns true if values are equal, false otherwise.</returns>
    public static bool operator ==(Size left, Size right)
    {
      // If both are null, or both are same instance, return true.
      if (ReferenceEquals(left, right))
        return true;

      // If one is null, but not both, return false.
      if ((object)left == null || (object)right == null)
        return false;

      // The null and same-instance cases are already handled above, so Equals only sees two
      // distinct non-null instances.
      return left.Equals(right);
    }

    /// <summary>
    /// Inequality operator.
    /// </summary>
    /// <param name="left">Left object to compare.</param>
    /// <param name="right">Right object to compare.</param>
    /// <returns>Returns false if values are equal, true otherwise.</returns>
    public static bool operator !=(Size left, Size right)
    {
      return !(left == right);
    }

    /// <summary>
    /// Returns true if the size on the left is less than the size on the right.
    /// </summary>
    /// <param name="left">Left object to compare.</param>
    /// <param name="right">Right object to compare.</param>
    /// <returns></returns>
    public static bool operator <(Size left, Size right)
    {
      // Compares areas only, so 4 x 1 and 2 x 2 are neither less nor greater than each other, yet
      // they are not equal. The product can overflow int for very large sizes, and null operands
      // throw.
      return left.Width * left.Height < right.Width * right.Height;
    }

    /// <summary>
    /// Returns true if the size on the left is greater than the size on the right.
    /// </summary>
    /// <param name="left">Left object to compare.</param>
    /// <param name="right">Right object to compare.</param>
    /// <returns></returns>
    public static bool operator >(Size left, Size right)
    {
      return left.Width * left.Height > right.Width * right.Height;
    }
    #endregion

    /// <summary>
    /// Equality method; casts parameter to Size first.
    /// </summary>
    /// <param name="obj">Object to compare too.</param>
    /// <returns>Returns true if object is a size and is equal to this instance.</returns>
    public override bool Equals(object obj)
    {
      return Equals(obj as Size);
    }

    /// <summary>
    /// Equality method.
    /// </summary>
    /// <param name="other">Other instance.</param>
    /// <returns>Returns true if this instance is equal to the given instance.</returns>
    public bool Equals(Size other)
    {
      if (other == null)
        return false;

      if (ReferenceEquals(this, other))
        return true;

      // Requires the exact same runtime type, so a subclass instance is never equal to a base-type
      // instance.
      if (GetType() != other.GetType())
        return false;

      return Height == other.Height && Width == other.Width;
    }

    /// <summary>
    /// Gets the hash code.
    /// </summary>
    /// <returns>Returns the hash code.</returns>
    public override int GetHashCode()
    {
      // Height is hashed first, then Width is mixed in with a 2-bit rotate. This means 1920 x 1080
      // and 1080 x 1920 hash differently.
      int hash = Height.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + Width.GetHashCode();

      return hash;
    }

    /// <summary>
    /// A string representation of size.
    /// </summary>
    /// <returns>Invariant-culture of size.</returns>
    public override string ToString()
    {
      // Uses the invariant culture so the text is the same on every unit, for example "1920 x
      // 1080".
      return String.Format(CultureInfo.InvariantCulture, "{0} x {1}", Width, Height);
    }

    /// <summary>
    /// Creates a deep clone of the given instance.
    /// </summary>
    /// <returns></returns>
    public virtual object DeepClone()
    {
      // Both members are ints, so this copy shares nothing with the original.
      return new Size { Width = Width, Height = Height };
    }

  }//Size structure
}
