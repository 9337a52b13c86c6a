using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
  /// <summary>
  /// This structure represents the settings for multiview decoder and receiver.
  /// <para>
  /// This structure is persisted by the settings manager and also shared between
  /// the master and slave units.
  /// </para>
  /// </summary>
  [DataContract]
  public class Settings : IEquatable<Settings>, IDeepCloneable
  {
    /// <summary>
    /// A runtime-only flag with no DataMember, so it is not carried through data-contract
    /// serialization or copied by DeepClone.
    /// </summary>
    private bool propertiesExcludedFromSerialization;

    #region Ctor
    /// <summary>
    /// Default constructor.
    /// </summary>
    public Settings()
    {
      // The nested settings are created up front so a fresh instance is never null there. The
      // Ethernet interfaces are left null.
      this.ConnectorIdentifiers = new ConnectorIdentifiers();

      Rs232 = new Rs232Settings();
      Pipeline = new Pipeline();
      LocalPreview = new EncoderLocalPreview();
            TimeSettings = new TimeSettings();
    }
    #endregion

    #region Public members
    /// <summary>
    /// Gets or sets a friendly name for the device.
    /// </summary>
    [DataMember]
    public String FriendlyName { get; set; }

    /// <summary>
    /// Gets or sets the connector identifiers.
    /// </summary>
    [DataMember]
    public ConnectorIdentifiers ConnectorIdentifiers { get; set; }

    /// <summary>
    /// Gets or sets the encoder first ethernet interface settings.
    /// </summary>
    [DataMember]
    public EthernetInterface EthernetInterface1 { get; set; }

    /// <summary>
    /// Gets or sets the encoder second ethernet interface settings.
    /// </summary>
    [DataMember]
    public EthernetInterface EthernetInterface2 { get; set; }

    /// <summary>
    /// Gets or sets the output pipeline (for encoder).
    /// </summary>
    [DataMember]
    public Pipeline Pipeline { get; set; }

    /// <summary>
    /// Gets or sets the free form local loopback settings for encoders.
    /// </summary>
    [DataMember(IsRequired=false)]
    public EncoderLocalPreview LocalPreview { get; set; }

    /// <summary>
    /// Gets or sets this field contains the time configuration
    /// </summary>
    [DataMember]
    public TimeSettings TimeSettings { get; set; }

    /// <summary>
    /// Determines if the recording is disabled for this unit.
    /// </summary>
    [DataMember(IsRequired=false)]
    public bool DisableRecording { get; set; }

    /// <summary>
    /// Determines if the ForceReboot (the alternate style reboot) capability is allowed on this unit.
    /// </summary>
    [DataMember]
    public bool AllowForceReboot { get; set; }

    /// <summary>
    /// Determines if audio is disabled for this unit.
    /// </summary>
    [DataMember(IsRequired=false)]
    public bool DisableAudio { get; set; }

    /// <summary>
    /// Determines if the power button is diabled for this unit.
    /// </summary>
    [DataMember(IsRequired = false)]
    public bool DisablePowerButton { get; set; }

        /// <summary>
        /// Setting to enable/disable using the host name or the friendly name for the NW102 ApplicationInfo.Title.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool RequestFriendlyNameAsHostname { get; set; }

        /// <summary>
        /// This structure describes RS232 settings of the encoder unit.
        /// </summary>
        [DataMember(IsRequired = false)]
				public Rs232Settings Rs232 { get; set; }

    /// <summary>
    /// Gets or sets a boolean value indicating whether or not this encoder publishes a Wake-On-Lan response to a soft
    /// reset command.
    /// </summary>
    [DataMember(IsRequired = false)]
    public bool EnableWakeOnLan { get; set; }

        /// <summary>
        /// This parameter enables HDCP support on an encoder.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool EnableHDCP { get; set; }

        /// <summary>
        /// The power recovery behavior for this unit.
        /// </summary>
        [DataMember(IsRequired = false)]
        public PowerRecoveryPolicy PowerRecoveryPolicy { get; set; }


        #endregion

        #region Deep Clone and Hashcode
        /// <summary>
        /// Implement the == operator.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(Settings left, Settings right)
    {
      if (ReferenceEquals(left, right))
        return true;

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
    public static bool operator !=(Settings left, Settings right)
    {
      return !(left == right);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Settings);
    }

    public bool Equals(Settings other)
    {
      if (other == null)
        return false;

      if (ReferenceEquals(this, other))
        return true;

      if (GetType() != other.GetType())
        return false;

      // Nested objects are compared with their own == operators. Two nulls are equal, and a null
      // against a non-null value is not.
      bool equal =
        FriendlyName == other.FriendlyName &&
        ConnectorIdentifiers == other.ConnectorIdentifiers &&
        EthernetInterface2 == other.EthernetInterface2 &&
        EthernetInterface1 == other.EthernetInterface1 &&
        Pipeline == other.Pipeline &&
        LocalPreview == other.LocalPreview &&
        TimeSettings == other.TimeSettings &&
        DisableRecording == other.DisableRecording &&
        AllowForceReboot == other.AllowForceReboot &&
        DisableAudio == other.DisableAudio &&
        DisablePowerButton == other.DisablePowerButton &&
        Rs232 == other.Rs232 &&
        EnableWakeOnLan == other.EnableWakeOnLan &&
        EnableHDCP == other.EnableHDCP &&
        RequestFriendlyNameAsHostname == other.RequestFriendlyNameAsHostname &&
        PowerRecoveryPolicy == other.PowerRecoveryPolicy;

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
      // Nullable members add 0 when null, so a partly filled instance can still be hashed. The
      // order differs from Equals, but every compared member is included.
      int hash = FriendlyName?.GetHashCode() ?? 0;
      hash = ((hash << 2) | (hash >> 30)) + (ConnectorIdentifiers?.GetHashCode() ?? 0);
      hash = ((hash << 2) | (hash >> 30)) + (EthernetInterface1?.GetHashCode() ?? 0);
      hash = ((hash << 2) | (hash >> 30)) + (EthernetInterface2?.GetHashCode() ?? 0);
      hash = ((hash << 2) | (hash >> 30)) + (Pipeline?.GetHashCode() ?? 0);
      hash = ((hash << 2) | (hash >> 30)) + (TimeSettings?.GetHashCode() ?? 0);
      hash = ((hash << 2) | (hash >> 30)) + DisableRecording.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + AllowForceReboot.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + DisableAudio.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + DisablePowerButton.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + (Rs232?.GetHashCode() ?? 0);
      hash = ((hash << 2) | (hash >> 30)) + (LocalPreview?.GetHashCode() ?? 0);
      hash = ((hash << 2) | (hash >> 30)) + EnableWakeOnLan.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + EnableHDCP.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + RequestFriendlyNameAsHostname.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + PowerRecoveryPolicy.GetHashCode();

      return hash;
    }

    /// <summary>
    /// Creates a deep clone of the given instance.
    /// </summary>
    /// <returns></returns>
    public Settings DeepClone(Settings obj)
    {
      // Reference members are cloned through their own DeepClone, so the copy shares no mutable
      // nested settings. A null member stays null. A null obj throws.
      obj.FriendlyName = FriendlyName;
      obj.ConnectorIdentifiers = ConnectorIdentifiers?.DeepClone() as ConnectorIdentifiers;
      obj.EthernetInterface1 = EthernetInterface1?.DeepClone() as EthernetInterface;
      obj.EthernetInterface2 = EthernetInterface2?.DeepClone() as EthernetInterface;
      obj.Pipeline = Pipeline?.DeepClone() as Pipeline;
      obj.LocalPreview = LocalPreview?.DeepClone() as EncoderLocalPreview;
      obj.TimeSettings = TimeSettings?.DeepClone() as TimeSettings;
      obj.DisableRecording = DisableRecording;
      obj.AllowForceReboot = AllowForceReboot;
      obj.DisableAudio = DisableAudio;
      obj.DisablePowerButton = DisablePowerButton;
      obj.Rs232 = Rs232?.DeepClone() as Rs232Settings;
      obj.EnableWakeOnLan = EnableWakeOnLan;
      obj.EnableHDCP = EnableHDCP;
      obj.RequestFriendlyNameAsHostname = RequestFriendlyNameAsHostname;
      obj.PowerRecoveryPolicy = PowerRecoveryPolicy;

      return obj;
    }

    public virtual object DeepClone()
    {
      return DeepClone(new Settings());
    }
    #endregion Deep clone and hashcode

    #region JSON Serialization Control
    /// <summary>
    /// Switches the ShouldSerialize methods below for this instance only. The flag is not cloned
    /// and not part of equality.
    /// </summary>
    public void SetExcludePropertiesFromSerialization(bool excluded)
    {
      propertiesExcludedFromSerialization = excluded;
    }

    /// <summary>
    /// ShouldSerialize methods are found by matching a property name. This one names
    /// EthernetInterface, not EthernetInterface1.
    /// </summary>
    public bool ShouldSerializeEthernetInterface()
    {
      return !propertiesExcludedFromSerialization;
    }

    public bool ShouldSerializeEthernetInterface1()
    {
      return !propertiesExcludedFromSerialization;
    }

    public bool ShouldSerializeEthernetInterface2()
    {
      return !propertiesExcludedFromSerialization;
    }
    #endregion JSON Serialization Control
  }
}
