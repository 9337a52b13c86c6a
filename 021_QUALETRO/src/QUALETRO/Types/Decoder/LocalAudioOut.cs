/*
 * Pipeline endpoint that sends audio to a local output port. Its only link is an input, which
 * CanConnect limits to audio sources such as the decoder. The port index comes from its settings.
 * Equality, hashing and cloning defer to the module base after type and null checks, and ToString
 * adds the ID of the connected input.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

using ServiceStack;

namespace QUALETRO.Types.Decoder
{
  [DataContract]
  [Api(Description = "Device local audio output module.")]
  public class LocalAudioOut : ModuleBase<LocalAudioOutSettings>, IInModule, IDeepCloneable, IEquatable<LocalAudioOut>,
                               IGetPortIndex
  {
    /// <summary>
    /// Read from the settings' OutputIndex, so the port follows whatever output index is
    /// configured.
    /// </summary>
    public int PortIndex => Settings.OutputIndex;

    /// <summary>
    /// Gets or sets the module connected at the input of this module.
    /// </summary>
    [DataMember]
    [ApiMember(Name = "In",
               Description =
                 "The module connected at the input of this module. The LocalAudioOut.In can only be a Decoder module.")]
    public IModule? In { get; set; }

    /// <summary>
    /// Equality operator
    /// </summary>
    public static bool operator ==(LocalAudioOut? left, LocalAudioOut? right)
    {
      // When left is null the result is whether right is null; the cast to object makes this a
      // reference check instead of a call back into this operator.
      return left?.Equals(right) ?? (object?)right == null;
    }

    public static bool operator !=(LocalAudioOut? left, LocalAudioOut? right)
    {
      return !(left == right);
    }

    public override bool Equals(object? obj)
    {
      return Equals(obj as LocalAudioOut);
    }

    public override bool Equals(IModule? other)
    {
      // A module of another type casts to null and so compares unequal.
      return Equals(other as LocalAudioOut);
    }

    public bool Equals(LocalAudioOut? other)
    {
      if (ReferenceEquals(this, other))
      {
        return true;
      }

      if (other is null)
      {
        return false;
      }

      return base.Equals(other);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public override string ToString()
    {
      string rtn     = base.ToString();
      var    culture = CultureInfo.InvariantCulture;
      string format  = ", Input = {0}";

      return rtn + string.Format(culture, format, In?.ModuleID.ToString() ?? "None");
    }

    public override object DeepClone()
    {
      return DeepClone(new LocalAudioOut());
    }

    public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
    {
      // Only the input can be connected, and only from a type that implements IAudioSource, such
      // as Decoder; any request on the Out endpoint is refused.
      return endPoint == ModuleEndpoint.In && typeof(IAudioSource).GetTypeInfo().IsAssignableFrom(moduleType.GetTypeInfo());
    }

    protected LocalAudioOut? DeepClone(LocalAudioOut obj)
    {
      if (obj is null)
      {
        return null;
      }

      // Passes the fresh instance to the base clone and returns that same instance.
      base.DeepClone(obj);
      return obj;
    }
  }
}
