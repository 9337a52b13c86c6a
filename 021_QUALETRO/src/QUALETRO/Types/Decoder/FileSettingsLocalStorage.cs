/*
 * Settings for reading a file from local storage. The class adds no fields, so equality, hashing,
 * text and cloning all defer to FileSettingsBase over the name, path and loop flag. It matters
 * mainly as a distinct runtime type: because of the exact-type checks, it never equals USB
 * settings that hold the same values.
 */
using System;
using System.Runtime.Serialization;

using ServiceStack;

namespace QUALETRO.Types.Decoder
{
  [DataContract]
  [Api(Description = "The LocalStorage settings of the FileReader Pipeline module.")]
  public class FileSettingsLocalStorage : FileSettingsBase, IEquatable<FileSettingsLocalStorage>, IDeepCloneable
  {
    #region Overriden Equality and GetHashCode members

    /// <summary>
    /// Equality operator
    /// </summary>
    public static bool operator ==(FileSettingsLocalStorage? left, FileSettingsLocalStorage? right)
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
    public static bool operator !=(FileSettingsLocalStorage? left, FileSettingsLocalStorage? right)
    {
      return !(left == right);
    }

    public override bool Equals(object? obj)
    {
      return Equals(obj as FileSettingsLocalStorage);
    }

    public bool Equals(FileSettingsLocalStorage? other)
    {
      if (other is null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // The runtime types must match exactly before the inherited fields are compared.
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
      // The new instance is handed to the base overload, which copies the name, path and loop flag
      // into it.
      return DeepClone(new FileSettingsLocalStorage());
    }

    #endregion

    protected FileSettingsLocalStorage? DeepClone(FileSettingsLocalStorage obj)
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
