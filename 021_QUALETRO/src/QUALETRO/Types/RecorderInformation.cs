using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
  /// <summary>
  /// Persisted recorder state for one recorder module, compared by value so a changed state can be
  /// told apart from a resend of the same one.
  /// </summary>
  [Serializable]
  [DataContract]
  public class RecorderInformation
  {
    [DataMember]
    public Guid RecorderModuleID { get; set; }

    [DataMember]
    public bool IsRecording { get; set; }

    [DataMember]
    public bool IsScheduled { get; set; }

    //not required so the recorder can have defaults on the initial run with no settings updates
    [DataMember(IsRequired = false)]
    public bool IsFileClosing { get; set; }
    #region Deep Clone and HashCode
    /// <summary>
    /// Implement the == operator.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static bool operator ==(RecorderInformation left, RecorderInformation right)
    {
      if (ReferenceEquals(left, right))
        return true;

      // The casts to object keep these null checks from calling this operator again and recursing.
      if ((object)left == null || (object)right == null)
        return false;

      return left.Equals(right);
    }

    /// <summary>
    /// Implement the != operator.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static bool operator !=(RecorderInformation left, RecorderInformation right)
    {
      return !(left == right);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as RecorderInformation);
    }

    /// <summary>
    /// Equality method for the class.
    /// Checks reference equality and object type, then compares each member.
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool Equals(RecorderInformation other)
    {
      // This uses the overloaded ==, which returns false for a null argument before Equals is
      // reached.
      if (other == null)
        return false;

      if (ReferenceEquals(this, other))
        return true;

      // Requires the exact same runtime type, so a derived instance never equals a base instance
      // even with matching members.
      if (GetType() != other.GetType())
        return false;

      bool equal = 
        RecorderModuleID == other.RecorderModuleID &&
        IsRecording == other.IsRecording &&
        IsScheduled == other.IsScheduled &&
        IsFileClosing == other.IsFileClosing;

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
      int hash = RecorderModuleID.GetHashCode();

      // Each step rotates the running hash left by 2 bits and adds the next field. The arithmetic
      // shift of a negative int fills the high bits with ones, so the result is not a pure
      // rotation. Field order changes the result.
      hash = ((hash << 2) | (hash >> 30)) + IsRecording.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + IsScheduled.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + IsFileClosing.GetHashCode();

      return hash;
    }

    /// <summary>
    /// Copies the fields into the instance given by the caller and returns it. A null argument
    /// throws here. Every field is a value type, so the copy shares no state.
    /// </summary>
    public RecorderInformation DeepClone(RecorderInformation obj)
    {
      obj.RecorderModuleID = RecorderModuleID;
      obj.IsRecording = IsRecording;
      obj.IsScheduled = IsScheduled;
      obj.IsFileClosing = IsFileClosing;

      return obj;
    }

    public virtual object DeepClone()
    {
      return DeepClone(new RecorderInformation());
    }
    #endregion
  }
}
