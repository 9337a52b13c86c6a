/*
 * Shared settings for file-based stream sources: a display name, a file path that is also exposed
 * as a file URI, and a loop flag. Equality, hashing and cloning all work over these three values.
 * Each derived class creates its own instance in DeepClone and passes it to the protected
 * overload, which fills in the fields. Equality also requires the exact same runtime type, so two
 * subclasses holding identical values are not equal.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;

using QUALETRO.Types.Extensions;
using QUALETRO.Types.Utilities;

namespace QUALETRO.Types.Decoder
{
  /// <summary>
  /// An object type for setting the FileReader tasks.
  /// </summary>
  [DataContract]
  [Api(Description = "The base settings of a FileReader Pipeline module.")]
  public abstract class FileSettingsBase : IEquatable<FileSettingsBase>, IDeepCloneable, IStreamIdentity
  {
    /// <summary>
    /// Gets or sets the friendly name of the stream.
    /// </summary>
    [DataMember]
    [ApiMember(Name = "FriendlyName", Description = "The friendly name of the stream.")]
    public string? FriendlyName { get; set; }

    /// <summary>
    /// Rebuilt from FilePath on every read, with the file scheme and host localhost, so a change to
    /// FilePath shows up here at once.
    /// </summary>
    public Uri Uri => new UriBuilder
    {
      Scheme = "file",
      Host = "localhost",
      Path = FilePath
    }.Uri;

    /// <summary>
    /// Gets or sets the file path location.
    /// </summary>
    [DataMember]
    [ApiMember(Name = "FilePath", Description = "The file path location.")]
    public string FilePath { get; set; }

    /// <summary>
    /// Gets or sets a Boolean value indicating whether or not the FileReader should play the file in loop. Default is
    /// false.
    /// </summary>
    [DataMember]
    [ApiMember(Name = "NoLoop",
               Description =
                 "Boolean value indicating whether or not the FileReader should play the file in loop. Default is false (always loop).")]
    public bool NoLoop { get; set; }

    /// <summary>
    /// Equality operator
    /// </summary>
    public static bool operator ==(FileSettingsBase? left, FileSettingsBase? right)
    {
      // This also covers both operands being null, so the null check below only ever sees one null
      // side.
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
    public static bool operator !=(FileSettingsBase? left, FileSettingsBase? right)
    {
      return !(left == right);
    }

    public override bool Equals(object? obj)
    {
      return Equals(obj as FileSettingsBase);
    }

    public bool Equals(FileSettingsBase? other)
    {
      if (other is null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // Stops a local-storage settings object from equalling a USB one that has the same values.
      if (GetType() != other.GetType())
      {
        return false;
      }

      // String == is ordinal and case-sensitive, so paths that differ only in letter case are
      // unequal.
      bool isEqual = FriendlyName == other.FriendlyName && FilePath == other.FilePath && NoLoop == other.NoLoop;
      return isEqual;
    }

    public override int GetHashCode()
    {
      // Hashes the same three fields that Equals compares, so equal instances hash alike; the
      // runtime type is not mixed in.
      var hashGenerator = new HashCodeBuilder(0);
      hashGenerator.Add(FriendlyName);
      hashGenerator.Add(FilePath);
      hashGenerator.Add(NoLoop);

      // Relies on HashCodeBuilder converting implicitly to int.
      return hashGenerator;
    }

    public override string ToString()
    {
      // A name or path that is blank or only whitespace prints as None.
      return string.Format(CultureInfo.InvariantCulture, "FriendlyName = {0}, FilePath = {1}, NoLoop file = {2}",
                           string.IsNullOrWhiteSpace(FriendlyName) ? "None" : FriendlyName,
                           string.IsNullOrWhiteSpace(FilePath) ? "None" : FilePath, NoLoop ? "true" : "false");
    }

    public abstract object DeepClone();

    /// <inheritdoc/>
    protected FileSettingsBase? DeepClone(FileSettingsBase obj)
    {
      if (obj is null)
      {
        return null;
      }

      // Writes into the target the caller supplies and returns it, so a subclass can create its
      // own type and let this step fill the shared fields.
      obj.NoLoop       = NoLoop;
      obj.FriendlyName = FriendlyName;
      obj.FilePath     = FilePath;
      return obj;
    }
  }
}
