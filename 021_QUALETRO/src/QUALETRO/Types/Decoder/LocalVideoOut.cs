/*
 * Pipeline endpoint that sends a video layout to a local output port. Its single input accepts
 * only the VideoLayout type, and its port index comes from the settings' OutputIndex. Equality,
 * hashing and cloning defer to the module base after null and reference checks, and ToString
 * appends the ID of the connected input or None.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;

namespace QUALETRO.Types.Decoder
{
  [DataContract]
  [Api(Description = "The LocalVideoOut Pipeline module.")]
  public class LocalVideoOut : ModuleBase<LocalVideoOutSettings>, IInModule, IDeepCloneable, IEquatable<LocalVideoOut>,
                               IGetPortIndex
  {
    /// <summary>
    /// Changes whenever the settings' OutputIndex changes; nothing is cached.
    /// </summary>
    public int PortIndex => Settings.OutputIndex;
    /// <summary>
    /// Gets or sets the module connected at the input of this module.
    /// </summary>
    [DataMember]
    [ApiMember(Name = "In",
               Description =
                 "The module connected at the input of this module. The LocalVideoOut.In can only be a VideoLayout module.")]
    public IModule? In { get; set; }

    /// <summary>
    /// Equality operator
    /// </summary>
    public static bool operator ==(LocalVideoOut? left, LocalVideoOut? right)
    {
      // The cast to object turns the right-hand null test into a reference check, which avoids
      // calling this operator again.
      return left?.Equals(right) ?? (object?)right == null;
    }

    public static bool operator !=(LocalVideoOut? left, LocalVideoOut? right)
    {
      return !(left == right);
    }

    public override bool Equals(object? obj)
    {
      return Equals(obj as LocalVideoOut);
    }

    public override bool Equals(IModule? other)
    {
      return Equals(other as LocalVideoOut);
    }

    public bool Equals(LocalVideoOut? other)
    {
      if (ReferenceEquals(this, other))
      {
        return true;
      }

      if (other is null)
      {
        return false;
      }

      // No runtime-type check is made here, so the result rests on the base comparison.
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
      return DeepClone(new LocalVideoOut());
    }

    public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
    {
      // Accepts only the exact VideoLayout type on the input, so subclasses of VideoLayout are
      // refused; the Out endpoint always returns false.
      return endPoint == ModuleEndpoint.In && moduleType == typeof(VideoLayout);
    }

    protected LocalVideoOut? DeepClone(LocalVideoOut obj)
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
