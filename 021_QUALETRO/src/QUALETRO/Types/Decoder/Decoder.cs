using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

using ServiceStack;

using QUALETRO.Types.Extensions;

namespace QUALETRO.Types.Decoder
{
  [DataContract]
  [Api(Description = "The Audio/Video Decoder Pipeline module.")]
  public class Decoder : ModuleBase<DecoderSettings>, IAudioSource, IVideoSource, IInModule, IModule, IDeepCloneable,
                         IEquatable<IModule>, IOutModules, IEquatable<Decoder>
  {
    /// <summary>
    /// Gets or sets the module connected at the input of this module.
    /// </summary>
    [DataMember]
    [ApiMember(Name = "In",
               Description = "The module connected at the input of this module. The Decoder.In can be one of the folowing modules: FileReader, NetReceiver, PlayList, StreamScheduler.")]
    public IModule? In { get; set; }

    /// <summary>
    /// Gets or sets the modules connected at the output of this module. There should have at least one module
    /// connected.
    /// </summary>
    [DataMember]
    [ApiMember(Name = "Outs",
               Description = "A collection of modules connected at the output of this module. The Decoder.Outs can be one or many of the following modules: LocalAudioOut, VideoPanel.",
               AllowMultiple = true)]
    public List<IModule> Outs { get; set; } = new List<IModule>();

    /// <summary>
    /// CanConnect compares exact types against this list, so subclasses of these outputs are
    /// rejected.
    /// </summary>
    private static readonly Type[] AcceptableOutputTypes =
    {
      typeof(LocalAudioOut), typeof(VideoPanel)
    };

    /// <summary>
    /// Equality operator. Return if the two values are equal or not
    /// </summary>
    /// <param name="left">Left value</param>
    /// <param name="right">Right value</param>
    /// <returns>Whether the two values are equal or not</returns>
    public static bool operator ==(Decoder? left, Decoder? right)
    {
      // If left is null, the result is whether right is also null. The cast to object keeps that
      // test from calling this operator again.
      return left?.Equals(right) ?? (object?)right == null;
    }

    public static bool operator !=(Decoder? left, Decoder? right)
    {
      return !(left == right);
    }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
      return Equals(obj as Decoder);
    }

    /// <inheritdoc/>
    public override bool Equals(IModule? other)
    {
      return Equals(other as Decoder);
    }

    /// <inheritdoc/>
    public bool Equals(Decoder? other)
    {
      if (ReferenceEquals(this, other))
      {
        return true;
      }

      if (other is null)
      {
        return false;
      }

      // Decoder adds no compared state of its own. In and Outs are not compared here, so equality
      // rests on ModuleBase.
      return base.Equals(other);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <inheritdoc />
    public override string ToString()
    {
      var rtn     = base.ToString();
      var culture = CultureInfo.InvariantCulture;
      var format  = ", Input = {0}, {1} Outputs: {2}";

      // A null Outs prints a count of "0". An unconnected input prints "None".
      return rtn + string.Format(culture, format, In?.ModuleID.ToString() ?? "None",
                                 Outs?.Count.ToString()                   ?? "0",
                                 FormatIDsFromModuleCollection(Outs));
    }

    /// <inheritdoc/>
    public override object DeepClone()
    {
      return DeepClone(new Decoder());
    }

    /// <inheritdoc/>
    public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
    {
      // The input accepts any type that implements IStream, interfaces included. The output
      // accepts only the exact types in AcceptableOutputTypes.
      return endPoint == ModuleEndpoint.In && typeof(IStream).GetTypeInfo().IsAssignableFrom(moduleType.GetTypeInfo())
          || endPoint == ModuleEndpoint.Out &&
             Array.Exists(AcceptableOutputTypes, outputType => outputType == moduleType);
    }
  }
}
