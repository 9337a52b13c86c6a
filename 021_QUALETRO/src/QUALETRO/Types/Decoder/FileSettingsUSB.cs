/*
 * Settings for reading a file from a USB device. Like the local-storage variant it declares no
 * fields of its own, so every comparison, hash, string and clone is computed by FileSettingsBase.
 * The exact-type checks keep it distinct from other FileSettingsBase subclasses even when their
 * values match.
 */
using System;
using System.Runtime.Serialization;

using ServiceStack;

namespace QUALETRO.Types.Decoder
{
  [DataContract]
  [Api(Description = "The USB settings of the FileReader Pipeline module.")]
  public class FileSettingsUSB : FileSettingsBase, IEquatable<FileSettingsUSB>, IDeepCloneable
  {
    #region Overriden Equality and GetHashCode members

    /// <summary>
    /// Equality operator
    /// </summary>
    public static bool operator ==(FileSettingsUSB? left, FileSettingsUSB? right)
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
    public static bool operator !=(FileSettingsUSB? left, FileSettingsUSB? right)
    {
      return !(left == right);
    }

    public override bool Equals(object? obj)
    {
      return Equals(obj as FileSettingsUSB);
    }

    public bool Equals(FileSettingsUSB? other)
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

      bool isEqual = base.Equals(other);

      return isEqual;
    }

    public override int GetHashCode()
    {
      int hash = base.GetHashCode();
      return hash;
    }

    public override string ToString()
    {
      return base.ToString();
    }

    public override object DeepClone()
    {
      // The base overload fills the new instance, so the clone carries the same name, path and
      // loop flag but shares no reference with this object.
      return DeepClone(new FileSettingsUSB());
    }

    #endregion

    protected FileSettingsUSB? DeepClone(FileSettingsUSB obj)
    {
      if (obj is null)
      {
        return null;
      }

      base.DeepClone(obj);
      return obj;
    }
  }
}
