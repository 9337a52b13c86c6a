/*
 * Configuration for one local audio output: which port, whether it is enabled and muted, and its
 * volume. Equality and hashing both use all four values, and DeepClone copies each of them into a
 * new instance, so a clone compares equal to its source.
 */
using System;
using System.Runtime.Serialization;

using ServiceStack;

using QUALETRO.Types.Utilities;

namespace QUALETRO.Types.Decoder
{
  [DataContract]
  [Api(Description = "The settings of the LocalAudioOut Pipeline module.")]
  public class LocalAudioOutSettings : IEquatable<LocalAudioOutSettings>, IDeepCloneable
  {
    /// <summary>
    /// LocalAudioOut reports this value as its port index.
    /// </summary>
    [DataMember]
    [ApiMember(Name       = "OutputIndex",
               Description = "The audio output index.",
               IsRequired  = true)]
    public int OutputIndex { get; set; }

    [DataMember]
    [ApiMember(Name       = "Enable",
               Description = "Boolean value indicating whether or not the audio output is enabled.",
               IsRequired  = true)]
    public bool Enable { get; set; }

    [DataMember]
    [ApiMember(Name = "Mute", Description = "Boolean value indicating whether or not the audio output is muted.")]
    public bool Mute { get; set; }

    /// <summary>
    /// The type is unsigned, so the value cannot be negative; 50 is the starting value of a newly
    /// constructed instance.
    /// </summary>
    [DataMember]
    [ApiMember(Name        = "VolumeLevel",
               Description = "The volume level of this audio output. This value must be between 0 and 100. Default is 50.")]
    public uint VolumeLevel { get; set; } = 50;

    /// <summary>
    /// Equality operator
    /// </summary>
    public static bool operator ==(LocalAudioOutSettings? left, LocalAudioOutSettings? right)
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
    public static bool operator !=(LocalAudioOutSettings? left, LocalAudioOutSettings? right)
    {
      return !(left == right);
    }

    public override bool Equals(object? obj)
    {
      return Equals(obj as LocalAudioOutSettings);
    }

    public bool Equals(LocalAudioOutSettings? other)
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

      // All four fields must match, after the exact runtime types have matched.
      bool isEqual = OutputIndex == other.OutputIndex && Enable == other.Enable && Mute == other.Mute &&
                     VolumeLevel == other.VolumeLevel;
      return isEqual;
    }

    public override int GetHashCode()
    {
      // Feeds the same four fields that Equals uses, in the same order, so equal settings hash
      // alike.
      var hash = new HashCodeBuilder(0);
      hash.Add(OutputIndex);
      hash.Add(Enable);
      hash.Add(Mute);
      hash.Add(VolumeLevel);
      return hash;
    }

    public override string ToString()
    {
      // For example, index 2, enabled, not muted and volume 50 gives "OutputIndex = 2, Enable =
      // True, Mute = False, VolumeLevel = 50".
      return String.Format("OutputIndex = " + OutputIndex + ", Enable = " + Enable + ", Mute = " + Mute +
                           ", VolumeLevel = " + VolumeLevel);
    }

    public virtual object DeepClone()
    {
      return DeepClone(new LocalAudioOutSettings());
    }

    protected LocalAudioOutSettings? DeepClone(LocalAudioOutSettings obj)
    {
      if (obj is null)
      {
        return null;
      }

      // Every field is a value type, so plain assignment leaves the clone fully independent of
      // this object.
      obj.OutputIndex = OutputIndex;
      obj.Enable      = Enable;
      obj.Mute        = Mute;
      obj.VolumeLevel = VolumeLevel;
      return obj;
    }
  }
}
