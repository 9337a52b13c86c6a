/*
 * Holds the configuration of a decoder device, such as its name, network, pipeline, time, serial
 * and power options, as a data contract exposed through ServiceStack API metadata. Equality is
 * value-based over every property, and the == and != operators route through the typed Equals. The
 * hash is built from the same fields that Equals compares, so equal instances hash alike as long
 * as the nested types keep that rule themselves. DeepClone copies the scalar values and clones
 * each nested settings object, so the copy shares no mutable nested state with the source.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;
using QUALETRO.Types.Extensions;
using QUALETRO.Types.Utilities;

namespace QUALETRO.Types.Decoder.ContextDetails
{
    /// <summary>
    ///     Represents a Decoder Device settings
    /// </summary>
    [DataContract]
    [Api("Decoder Device settings.")]
    public class Settings : IEquatable<Settings>, IDeepCloneable
    {
        /// <summary>
        ///     Device Frienldy name
        /// </summary>
        [DataMember]
        [ApiMember(Name = "FriendlyName", Description = "Device Frienldy name.")]
        public string FriendlyName { get; set; }

        /// <summary>
        ///     Device Network settings on Ethernet interface
        /// </summary>
        [DataMember]
        [ApiMember(Name = "EthernetInterface", Description = "Device Network settings on Ethernet interface.")]
        public EthernetInterface EthernetInterface { get; set; }

        /// <summary>
        ///     Represents the audio/video processing pipeline
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Pipeline", Description = "The audio/video processing pipeline.")]
        public Pipeline Pipeline { get; set; }

        /// <summary>
        ///     Device Time settings.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "TimeSettings", Description = "Device time settings.")]
        public TimeSettings TimeSettings { get; set; }

        /// <summary>
        ///     Boolean value indicating whether or not the device can be forced to reboot
        /// </summary>
        [DataMember]
        [ApiMember(Name = "AllowForceReboot",
            Description = "Boolean value indicating whether or not the device can be forced to reboot.")]
        public bool AllowForceReboot { get; set; }

        /// <summary>
        ///     Boolean value indicating whether or not the power button is disabled
        /// </summary>
        [DataMember]
        [ApiMember(Name = "DisablePowerButton",
            Description = "Boolean value indicating whether or not the power button is disabled.")]
        public bool DisablePowerButton { get; set; }

        /// <summary>
        ///     Device RS232 settings
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Rs232", Description = "Device RS232 settings.")]
        [IgnoreDataMember]
        public Rs232Settings Rs232 { get; set; }

        /// <summary>
        ///     Boolean value indicating whether  or not wake-on-LAN is enabled.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "EnableWakeOnLan",
            Description = "Boolean value indicating whether  or not wake-on-LAN is enabled.")]
        public bool EnableWakeOnLan { get; set; }

        /// <summary>
        ///     Device Power Recovery policy
        /// </summary>
        [DataMember]
        [ApiMember(Name = "PowerRecoveryPolicy", Description = "Device Power Recovery policy.")]
        [ApiAllowableValues("PowerRecoveryPolicy", typeof(PowerRecoveryPolicy))]
        public PowerRecoveryPolicy PowerRecoveryPolicy { get; set; }

        /// <summary>
        ///     Boolean value indicating whether the HDCP is enabled or not
        /// </summary>
        [DataMember]
        [ApiMember(Name = "EnableHDCP", Description = "Boolean value indicating whether the HDCP is enabled or not.")]
        [IgnoreDataMember]
        public bool EnableHDCP { get; set; }

        /// <inheritdoc />
        public static bool operator ==(Settings left, Settings right)
        {
            // When left is null, the null-conditional call yields null and the result falls back
            // to whether right is also null: null == null gives true, and null == x gives false.
            // Otherwise the comparison is delegated to left.Equals(right).
            return left?.Equals(right) ?? right is null;
        }

        /// <inheritdoc />
        public static bool operator !=(Settings left, Settings right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public bool Equals(Settings other)
        {
            // A null argument is handled here, before any property is read, so Equals never
            // dereferences null.
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // The nested objects (EthernetInterface, Pipeline, TimeSettings, Rs232) are compared
            // with ==. The language therefore applies any == operator those types declare, and
            // reference equality otherwise. Strings compare by value, and the enum and boolean
            // flags compare directly.
            return FriendlyName == other.FriendlyName
                   && EthernetInterface == other.EthernetInterface
                   && Pipeline == other.Pipeline
                   && TimeSettings == other.TimeSettings
                   && AllowForceReboot == other.AllowForceReboot
                   && DisablePowerButton == other.DisablePowerButton
                   && Rs232 == other.Rs232
                   && EnableWakeOnLan == other.EnableWakeOnLan
                   && EnableHDCP == other.EnableHDCP
                   && PowerRecoveryPolicy == other.PowerRecoveryPolicy;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as Settings);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The same ten fields that Equals compares are added here. Their order differs from
            // Equals, which does not matter for correctness, but changing which fields are added
            // would break the rule that equal objects hash alike.
            var builder = new HashCodeBuilder();

            builder.Add(FriendlyName);
            builder.Add(EthernetInterface);
            builder.Add(Pipeline);
            builder.Add(TimeSettings);
            builder.Add(AllowForceReboot);
            builder.Add(DisablePowerButton);
            builder.Add(Rs232);
            builder.Add(EnableWakeOnLan);
            builder.Add(PowerRecoveryPolicy);
            builder.Add(EnableHDCP);

            // The builder itself is returned where an int is required, so this relies on its
            // conversion to int.
            return builder;
        }

        /// <summary>
        ///     Creates a deep clone of the current object
        /// </summary>
        /// <returns></returns>
        public object DeepClone()
        {
            if (this == null)
                return null;

            // Each nested object is cloned only when present. A null Pipeline, EthernetInterface,
            // TimeSettings or Rs232 stays null in the copy instead of throwing.
            var pipeline = Pipeline?.DeepCloneInferred();

            // Strings, booleans and the enum are copied as values. Only the nested settings
            // objects get their own clones, so editing the copy's pipeline or network settings
            // leaves the source unchanged.
            return new Settings
            {
                FriendlyName = FriendlyName,
                EthernetInterface = EthernetInterface?.DeepCloneInferred(),
                Pipeline = pipeline,
                TimeSettings = TimeSettings?.DeepCloneInferred(),
                AllowForceReboot = AllowForceReboot,
                DisablePowerButton = DisablePowerButton,
                Rs232 = Rs232?.DeepCloneInferred(),
                EnableWakeOnLan = EnableWakeOnLan,
                PowerRecoveryPolicy = PowerRecoveryPolicy,
                EnableHDCP = EnableHDCP
            };
        }
    }
}
