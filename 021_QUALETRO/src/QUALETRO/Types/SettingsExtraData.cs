using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
  /// <summary>
  /// This structure serves as a container for miscellaneous data.
  /// It contains only credentials for now.
  /// </summary>
  [DataContract]
  public class SettingsExtraData : IEquatable<SettingsExtraData>, IDeepCloneable
  {
    /// <summary>
    /// Gets the credentials for Network shares.
    /// </summary>
    [DataMember]
    public Dictionary<string, Credentials> NetworkShareCredentials { get; set; } = new Dictionary<string, Credentials>();

    /// <summary>
    /// Obsolete, here for backwards compatibility for already passed data that contains it.
    /// </summary>
    [DataMember(IsRequired = false)]
    [Obsolete("Use the " + nameof(StreamCredentials) + " property instead")]
    public Dictionary<string, Credentials> RtmpStreamCredentials { get; set; } = new Dictionary<string, Credentials>();

    /// <summary>
    /// Gets the credentials for streams
    /// </summary>
    [DataMember(IsRequired = false)]
    public Dictionary<string, Credentials> StreamCredentials { get; set; } = new Dictionary<string, Credentials>();

    #region Deep Clone and Hashcode
    /// <summary>
    /// Implement the == operator.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static bool operator ==(SettingsExtraData left, SettingsExtraData right)
    {
      // Two null references are equal. If only the left side is null, the result is false. A
      // non-null left side falls through to Equals, which handles a null right side.
      if ((object)left == null)
        return (object)right == null;

      return left.Equals(right);
    }

    /// <summary>
    /// Implement the != operator.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static bool operator !=(SettingsExtraData left, SettingsExtraData right)
    {
      return !(left == right);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as SettingsExtraData);
    }

    public bool Equals(SettingsExtraData other)
    {
      if (other == null)
        return false;

      if (ReferenceEquals(this, other))
        return true;

      if (GetType() != other.GetType())
        return false;

      var equal = false;
      // Each dictionary is compared in enumeration order with SequenceEqual, so two dictionaries
      // with the same pairs inserted in a different order can compare unequal. Pairs are compared
      // with the default equality of Credentials.
      if (NetworkShareCredentials != null && other.NetworkShareCredentials != null)
      {
        equal = NetworkShareCredentials.SequenceEqual(other.NetworkShareCredentials);
      }
      else
      {
        // A null dictionary only matches another null, never an empty dictionary.
        equal = (NetworkShareCredentials == null && other.NetworkShareCredentials == null);
      }

      // Later dictionaries are compared only while the result is still equal, so the first
      // mismatch decides the result.
      if (equal)
      {
        if (RtmpStreamCredentials != null && other.RtmpStreamCredentials != null)
        {
          equal = RtmpStreamCredentials.SequenceEqual(other.RtmpStreamCredentials);
        }
        else
        {
          equal = (RtmpStreamCredentials == null && other.RtmpStreamCredentials == null);
        }
      }

      if (equal)
      {
        if (StreamCredentials != null && other.StreamCredentials != null)
        {
          equal = StreamCredentials.SequenceEqual(other.StreamCredentials);
        }
        else
        {
          equal = (StreamCredentials == null && other.StreamCredentials == null);
        }
      }

      return equal;
    }

    /// <summary>
    /// Gets the hash code for the current object.
    /// Called when adding objects to ConcurrentBags, ConcurrentDictionaries, etc.
    /// This creates the hash code of an object by combining the
    /// hash code of each of its key variables with a rotating shift.
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      int hash = 0;

      if (NetworkShareCredentials != null)
      {
        foreach (var sharedCredential in NetworkShareCredentials)
        {
          // Rotate-and-add over the key/value pairs in enumeration order, so the hash depends on
          // insertion order just as Equals does.
          hash = ((hash << 2) | (hash >> 30)) + (sharedCredential.GetHashCode());
        }
      }

      if (RtmpStreamCredentials != null)
      {
        foreach (var rtmpSessionCredential in RtmpStreamCredentials)
        {
          hash = ((hash << 2) | (hash >> 30)) + (rtmpSessionCredential.GetHashCode());
        }
      }

      if (StreamCredentials != null)
      {
        foreach (var streamCredential in StreamCredentials)
        {
          hash = ((hash << 2) | (hash >> 30)) + (streamCredential.GetHashCode());
        }
      }

      return hash;
    }


    public virtual object DeepClone()
    {
      return DeepClone(new SettingsExtraData());
    }

    /// <summary>
    /// Returns the target without copying any dictionary, so DeepClone gives an instance with empty
    /// dictionaries, not a copy of the credentials.
    /// </summary>
    protected SettingsExtraData DeepClone(SettingsExtraData obj)
    {
      if (obj == null)
        return null;

      return obj;
    }
    #endregion Deep clone and hashcode

  }//SettingsExtraData structure
}
