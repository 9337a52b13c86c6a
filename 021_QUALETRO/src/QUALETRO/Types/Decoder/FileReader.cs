using System;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;

using QUALETRO.Types.Extensions;

namespace QUALETRO.Types.Decoder
{
  /// <summary>
  /// File Reader. Contains a base type of media inputs (File, Html, Snmp, NetworkFeed)
  /// </summary>
  [DataContract]
  [Api(Description = "The FileReader Pipeline module.")]
  public class FileReader<TMediaSettings> : ModuleBase<TMediaSettings>, IOutModule, IDeepCloneable,
                                            IEquatable<FileReader<TMediaSettings>>, IStreamContent
    where TMediaSettings : FileSettingsBase, new()
  {
    #region Properties

    /// <summary>
    /// Get or sets the module connected at the output of this module. There should have at least one module
    /// connected.
    /// </summary>
    [DataMember]
    [ApiMember(Name = "Out",
               Description = "The module connected at the output of this module. The FileReader.Out can only be a Decoder module, or remains unconnected if it is used in a PlayListItem or a ScheduleItem.")]
    public IModule? Out { get; set; }

    /// <summary>
    /// Gets the friendly name of the stream.
    /// </summary>
    public string? FriendlyName => Settings?.FriendlyName;

    /// <summary>
    /// Gets the stream URI.
    /// </summary>
    public Uri? Uri => Settings?.Uri;

    /// <summary>
    /// Gets the URI of the encoder.
    /// </summary>
    public Uri? EncoderUri => null;

    #endregion Properties

    #region Operator overloads

    /// <summary>
    /// Equality operator
    /// </summary>
    public static bool operator ==(FileReader<TMediaSettings>? left, FileReader<TMediaSettings>? right)
    {
      // Both null counts as equal; exactly one null counts as unequal.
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
    public static bool operator !=(FileReader<TMediaSettings>? left, FileReader<TMediaSettings>? right)
    {
      return !(left == right);
    }

    #endregion

    #region Overriden Equality and GetHashCode members

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
      return Equals(obj as FileReader<TMediaSettings>);
    }

    /// <inheritdoc/>
    public override bool Equals(IModule? other)
    {
      // The runtime type check keeps a FileReader with a different TMediaSettings, or a subclass,
      // from ever matching.
      if (other == null)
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

      return Equals(other as FileReader<TMediaSettings>);
    }

    /// <inheritdoc/>
    public bool Equals(FileReader<TMediaSettings>? other)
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

      // Out is not compared; equality is left to ModuleBase.
      return base.Equals(other);
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      string rtn     = base.ToString();
      var    culture = CultureInfo.InvariantCulture;
      string format  = ", FileReader Name : {0}, Output : {1}";

      // A blank or whitespace-only FriendlyName prints as "None".
      return rtn + string.Format(culture, format, string.IsNullOrWhiteSpace(FriendlyName) ? "None" : FriendlyName,
                                 Out?.ModuleID.ToString() ?? "None");
    }

    /// <inheritdoc/>
    public override object DeepClone()
    {
      return DeepClone(new FileReader<TMediaSettings>());
    }

    /// <inheritdoc/>
    public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
    {
      // The only allowed link is Out to exactly Decoder. There is no accepted input endpoint.
      return endPoint == ModuleEndpoint.Out && moduleType == typeof(Decoder);
    }
    #endregion
    
    /// <inheritdoc/>
    protected FileReader<TMediaSettings>? DeepClone(FileReader<TMediaSettings> obj)
    {
      if (obj is null)
      {
        return null;
      }

      // The base call copies the ModuleBase part into obj; this class adds no copied state, and
      // Out is not carried over.
      base.DeepClone(obj);
      return obj;
    }
  }
}
