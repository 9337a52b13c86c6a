/*
 * Settings object for the decoder module that holds no configurable values. Every instance of the
 * same runtime type compares equal, hashes alike, prints as an empty string and clones to a fresh
 * instance. Each constructor takes a number from a shared counter, but equality and hashing use
 * only the runtime type.
 */
using System;
using System.Runtime.Serialization;
using System.Threading;

using ServiceStack;

namespace QUALETRO.Types.Decoder
{
  [DataContract]
  [Api(Description = "The Settings of a decoder module.")]
  public class DecoderSettings : IEquatable<DecoderSettings>, IDeepCloneable
  {
    /// <summary>
    /// Cache hash value.
    /// </summary>
    private          int             hash;
    /// <summary>
    /// Shared by all instances and threads. It only changes through Interlocked, so no two
    /// concurrent constructors receive the same number.
    /// </summary>
    private static   int             lastHash = 1;

    public DecoderSettings()
    {
      // The increment is atomic and the counter starts at 1, so the first instance gets 2, the
      // next 3, and so on.
      hash = Interlocked.Increment(ref lastHash);
    }

    /// <summary>
    /// Equality operator
    /// </summary>
    public static bool operator ==(DecoderSettings? left, DecoderSettings? right)
    {
      if (ReferenceEquals(left, right))
      {
        return true;
      }

      if (left is null || right is null)
      {
        return false;
      }

      return left.Equals(right);
    }

    /// <summary>
    /// Inequality operator
    /// </summary>
    public static bool operator !=(DecoderSettings? left, DecoderSettings? right)
    {
      return !(left == right);
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
      return Equals(obj as DecoderSettings);
    }

    /// <inheritdoc/>
    public bool Equals(DecoderSettings? other)
    {
      if (other is null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // With no fields to compare, the runtime type alone decides equality, so a derived settings
      // class never equals a plain DecoderSettings.
      if (GetType() != other.GetType())
      {
        return false;
      }

      return true;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      // Depends only on the runtime type, as Equals does, so equal instances hash alike.
      return GetType().GetHashCode();
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Empty;
    }

    /// <inheritdoc/>
    public virtual object DeepClone()
    {
      // There is nothing to copy, so the caller gets a new instance that draws its own counter
      // number.
      return DeepClone(new DecoderSettings());
    }

    /// <inheritdoc/>
    protected DecoderSettings? DeepClone(DecoderSettings obj)
    {
      if (obj is null)
      {
        return null;
      }

      return obj;
    }
  }
}
