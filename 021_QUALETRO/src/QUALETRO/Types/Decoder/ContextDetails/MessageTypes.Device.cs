using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Runtime.Serialization;
using ServiceStack;
using QUALETRO.Types.Extensions;
using QUALETRO.Types.Utilities;

namespace QUALETRO.Types.Decoder.ContextDetails
{
    /// <summary>
    /// Device Performance Stats.
    /// </summary>
    [DataContract]
    [Api(Description = "Device Performance Stats.")]
    public class Statistics : IDeepCloneable, IEquatable<Statistics>
    {
        /// <summary>
        /// Device Current Time.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "UtcTime", Description = "The time of the device unit.")]
        public SystemTime UtcTime { get; set; }

        /// <summary>
        /// Whether the device time is NTP synchronized.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "NtpSynchronized", Description = "Boolean value indicating whether or not the time of the unit is NTP synchronized.")]
        public bool NtpSynchronized { get; set; }
        
        /// <summary>
        /// Time zone information (as the UTC offset) of the unit when it created the current context.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "UtcOffset", Description = "Time zone information (as a UTC offset) of the unit when it created the current context.")]
        public TimeSpan UtcOffset { get; set; }

        /// <summary>
        /// Device CPU usage.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "CPUUsage", Description = "Device CPU usage.")]
        public double CPUUsage { get; set; }

        /// <summary>
        /// Device Video decoding usage.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "VideoDecoding", Description = "Device Video decoding usage.")]
        public double VideoDecoding { get; set; }

        /// <summary>
        /// Device Video Processing usage.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "VideoProcessing", Description = "Device Video Processing usage.")]
        public double VideoProcessing { get; set; }

        /// <summary>
        /// Number of available bytes for the CPU (RAM).
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "FreeBytesForCPU", Description = "Number of available bytes for the CPU (RAM).")]
        public ulong FreeBytesForCPU { get; set; }

        /// <summary>
        /// Number of available bytes in the Local-Physical-Low heap memory (Video memory).
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "FreeBytesInLocalPhysicalLow", Description = "Number of available bytes in the Local-Physical-Low heap memory (Video memory).")]
        public ulong FreeBytesInLocalPhysicalLow { get; set; }

        /// <summary>
        /// Number of available bytes in the Local-Physical-High heap memory (Video memory).
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "FreeBytesInLocalPhysicalHigh", Description = "Number of available bytes in the Local-Physical-High heap memory (Video memory).")]
        public ulong FreeBytesInLocalPhysicalHigh { get; set; }

        /// <summary>
        /// Number of available bytes on the disk drive.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "FreeBytesOnDisk", Description = "Number of available bytes on the disk drive.")]
        public ulong FreeBytesOnDisk { get; set; }

        /// <summary>
        /// Dictionary of thermometer values. It maps a thermometer Id to its current thermometer value (Celsius). If a thermometer is missing, its value did not change.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(
            Name = "ThermometerTemperatures",
            Description = "Dictionary of thermometer values. It maps a thermometer Id to its current thermometer value (Celsius). If a thermometer is missing, its value did not change.",
            AllowMultiple = true)]
        public Dictionary<Int32, Double> ThermometerTemperatures { get; set; }

        /// <summary>
        /// Dictionary of output latencies. It maps an output index to its current latency (in microseconds).
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(
            Name = "Latencies",
            Description = "Dictionary of output latencies. It maps an output index to its current latency (in microseconds).",
            AllowMultiple = true)] 
        public Dictionary<UInt32, UInt32> Latencies { get; set; }

        /// <summary>
        /// Boolean value indicating whether or not the decoder's video processing engine is being overloaded.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [ApiMember(
            Name = "IsVideoProcessingOverloaded",
            Description = "Boolean value indicating whether or not the decoder's video processing engine is being overloaded.")]
        public bool IsVideoProcessingOverloaded { get; set; }
        
        /// <summary>
        /// Boolean value indicating whether or not a source is running slower than the target frame per second.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [ApiMember(
            Name = "IsSourceSlowerThanRealtime",
            Description = "Boolean value indicating whether or not a source is running slower than the target frame per second.")]
        public bool IsSourceSlowerThanRealtime { get; set; }

        /// <summary>
        /// Boolean value indicating whether or not the decoder's video decoding engine is being overloaded.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [ApiMember(
            Name = "IsVideoDecodingOverloaded",
            Description = "Boolean value indicating whether or not the decoder's video decoding engine is being overloaded.")]
        public bool IsVideoDecodingOverloaded { get; set; }
        
        /// <summary>
        /// Allows user to use the == operator. Compares LHS and RHS to check if the objects are same.
        /// </summary>
        /// <param name="left">This object, the LHS object to be compared with the rhs object.</param>
        /// <param name="right">Any Object that is the target for the comparison object.</param>
        /// <returns>Boolean indicating whether or not the objects are equal.</returns>
        public static bool operator ==(Statistics left, Statistics right)
        {
            // When left is null the null-conditional yields null and the result falls back to
            // whether right is also null, so two nulls are equal and a null never equals an
            // instance. Writing left == null here instead of the null-conditional would call this
            // operator again and recurse forever.
            return left?.Equals(right) ?? ReferenceEquals(right, null);
        }
        
        /// <summary>
        /// Allows user to use the != operator. Compares LHS and RHS to check if the objects are different.
        /// </summary>
        /// <param name="left">This object, the LHS object to be compared with the rhs object.</param>
        /// <param name="right">Any Object that is the target for the comparison object.</param>
        /// <returns>Boolean indicating whether or not the objects are different.</returns>
        public static bool operator !=(Statistics left, Statistics right)
        {
            // Defined through == so the two operators can never disagree.
            return !(left == right);
        }

        /// <summary>
        /// Compares two objects to check if they are different or not.
        /// This function compares all the values inside the object to check their difference.
        /// </summary>
        /// <param name="other">This is the second object to compare with.</param>
        /// <returns>true if objects have the same values inside, false otherwise.</returns>
        public bool Equals(Statistics other)
        {
            // Checked before the reference test so that a null argument returns false without
            // touching its members.
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            
            // Dictionary enumeration order is not part of its contract, so both sides are sorted
            // by key before the pairwise comparison. Two dictionaries holding the same pairs, e.g.
            // {2: 40.5, 1: 38.0} and {1: 38.0, 2: 40.5}, therefore compare equal. A null
            // dictionary equals only another null, never an empty one.
            var isThermometerTemperaturesEqual = ThermometerTemperatures == null
                ? other.ThermometerTemperatures == null : other.ThermometerTemperatures != null && ThermometerTemperatures.OrderBy(p => p.Key)
                .SequenceEqual(other.ThermometerTemperatures.OrderBy(p => p.Key));
    
            // Same rule as the thermometer map: sort by key, then compare key/value pairs in
            // order, with null matching only null.
            var isLatenciesEqual = Latencies == null
                ? other.Latencies == null : other.Latencies != null && Latencies.OrderBy(p => p.Key)
                .SequenceEqual(other.Latencies.OrderBy(p => p.Key));

            // The double values are compared with ==, so two NaN readings never compare equal and
            // 0.0 equals -0.0.
            return UtcTime == other.UtcTime &&
                   NtpSynchronized == other.NtpSynchronized &&
                   UtcOffset == other.UtcOffset &&
                   CPUUsage == other.CPUUsage &&
                   VideoDecoding == other.VideoDecoding &&
                   VideoProcessing == other.VideoProcessing &&
                   FreeBytesForCPU == other.FreeBytesForCPU &&
                   FreeBytesInLocalPhysicalLow == other.FreeBytesInLocalPhysicalLow &&
                   FreeBytesInLocalPhysicalHigh == other.FreeBytesInLocalPhysicalHigh &&
                   FreeBytesOnDisk == other.FreeBytesOnDisk &&
                   isThermometerTemperaturesEqual &&
                   isLatenciesEqual &&
                   IsVideoProcessingOverloaded == other.IsVideoProcessingOverloaded &&
                   IsSourceSlowerThanRealtime == other.IsSourceSlowerThanRealtime &&
                   IsVideoDecodingOverloaded == other.IsVideoDecodingOverloaded;
        }

        /// <inheritdoc */>
        public override bool Equals(Object obj)
        {
            // A non-Statistics argument becomes null through the as cast and so compares unequal.
            return Equals(obj as Statistics);
        }

        /// <inheritdoc */>
        public override int GetHashCode()
        {
            // As in Equals, the dictionaries contribute through their key/value pairs in a way
            // that does not depend on enumeration order, so equal contents hash alike.
            return new HashCodeBuilder()
                .Add(UtcTime)
                .Add(NtpSynchronized)
                .Add(UtcOffset)
                .Add(CPUUsage)
                .Add(VideoDecoding)
                .Add(VideoProcessing)
                .Add(FreeBytesForCPU)
                .Add(FreeBytesInLocalPhysicalLow)
                .Add(FreeBytesInLocalPhysicalHigh)
                .Add(FreeBytesOnDisk)
                .Add(GetContentHashCode(ThermometerTemperatures))
                .Add(GetContentHashCode(Latencies))
                .Add(IsVideoProcessingOverloaded)
                .Add(IsSourceSlowerThanRealtime)
                .Add(IsVideoDecodingOverloaded);
        }

        private static int GetContentHashCode<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
        {
            if (dictionary == null)
            {
                return 0;
            }

            var hash = 0;
            unchecked
            {
                foreach (var pair in dictionary)
                {
                    hash ^= (EqualityComparer<TKey>.Default.GetHashCode(pair.Key) * 397) ^
                            EqualityComparer<TValue>.Default.GetHashCode(pair.Value);
                }
            }

            return hash;
        }

        /// <summary>
        /// Performs a deep clone of the object.
        /// </summary>
        /// <returns>A deep clone.</returns>
        public Object DeepClone()
        {
            // Both dictionaries are copied into new instances, so editing the clone's maps leaves
            // this object's maps untouched. Their keys and values are value types, so a shallow
            // dictionary copy is already a full copy.
            return this == null ? null : new Statistics
            {
                UtcTime = UtcTime,
                NtpSynchronized = NtpSynchronized,
                UtcOffset = UtcOffset,
                CPUUsage = CPUUsage,
                VideoDecoding = VideoDecoding,
                VideoProcessing = VideoProcessing,
                FreeBytesForCPU = FreeBytesForCPU,
                FreeBytesInLocalPhysicalLow = FreeBytesInLocalPhysicalLow,
                FreeBytesInLocalPhysicalHigh = FreeBytesInLocalPhysicalHigh,
                FreeBytesOnDisk = FreeBytesOnDisk,
                ThermometerTemperatures = ThermometerTemperatures == null 
                    ? null : new Dictionary<int, double>(ThermometerTemperatures),
                Latencies = Latencies == null 
                    ? null : new Dictionary<uint, uint>(Latencies),
                IsVideoProcessingOverloaded = IsVideoProcessingOverloaded,
                IsSourceSlowerThanRealtime = IsSourceSlowerThanRealtime,
                IsVideoDecodingOverloaded = IsVideoDecodingOverloaded
            };
        }
    }
    
	/// <summary>
	/// Device thermometer structure.
	/// </summary>
	[DataContract]
	[Api(Description = "Thermometer information.")]
	public class Thermometer : IEquatable<Thermometer>, IDeepCloneable
	{
		/// <summary>
		/// Device thermometer Id
		/// </summary>
        [DataMember]
		[ApiMember(Name = "Id", Description = "Thermometer identifier.")]
        public Int32 Id { get; set; }

		/// <summary>
		/// Associated SubDevice Name
		/// </summary>
        [DataMember]
		[ApiMember(Name = "Name", Description = "Sub-Device name associated with this thermometer.")]
        public String Name { get; set; }

		/// <summary>
		/// Associated SubDevice Type
		/// </summary>
        [DataMember]
		[ApiMember(Name = "Type", Description = "Sub-Device Type.")]
		[ApiAllowableValues("Type", typeof(SubDeviceType))]
        public SubDeviceType Type { get; set; }

		/// <summary>
		/// Allows user to use == operator. Compares LHS and RHS to check if the objects are same.
		/// </summary>
		/// <param name="left">This object, the LHS object to be compared with the rhs object.</param>
		/// <param name="right">Any Object that is the target for the comparison object.</param>
		/// <returns>Boolean indicating whether or not the objects are equal.</returns>
		public static bool operator ==(Thermometer left, Thermometer right)
		{
			// Covers both the same-instance case and the case where both sides are null.
			if (ReferenceEquals(left, right))
			{
				return true;
			}

			// Only left needs a null guard; Equals already returns false for a null right.
			return !ReferenceEquals(left, null) && left.Equals(right);
		}

		/// <summary>
		/// Allows user to use != operator. Compares LHS and RHS to check if the objects are different.
		/// </summary>
		/// <param name="left">This object, the LHS object to be compared with the rhs object.</param>
		/// <param name="right">Any Object that is the target for the comparison object.</param>
		/// <returns>Boolean indicating whether or not the objects are different.</returns>
		public static bool operator !=(Thermometer left, Thermometer right)
		{
			return !(left == right);
		}

		/// <inheritdoc */>
		public override bool Equals(object obj)
		{
			return Equals(obj as Thermometer);
		}

		/// <summary>
		/// Compares two objects to check if they are different or not.
		/// This function compares all the values inside the object to check their difference.
		/// </summary>
		/// <param name="other">This is the second object to compare with.</param>
		/// <returns>true if objects have the same values inside, false otherwise.</returns>
		public bool Equals(Thermometer other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Requires an exact runtime type match, so an instance of a derived type never equals
			// a base Thermometer even when Id, Name and Type agree.
			if (GetType() != other.GetType())
			{
				return false;
			}

			// Name uses string ==, which compares by value, so two separately built names with the
			// same text are equal.
			return Id == other.Id &&
				Name == other.Name &&
				Type == other.Type;
		}

		/// <inheritdoc */>
		public override int GetHashCode()
		{
			// Hashes the same three members that Equals compares, so equal thermometers hash
			// alike.
			return new HashCodeBuilder().Add(Id).Add(Name).Add(Type);
		}

		/// <summary>
		/// Performs a deep copy of the object.
		/// </summary>
		/// <param name="obj">The object whose value needs to be perform the deep copy into.</param>
		/// <returns>A deep clone of the object.</returns>
		public Thermometer DeepClone(Thermometer obj)
		{
			// Writes into the caller's object and returns that same object, letting a derived type
			// pass its own fresh instance and reuse this copy step. obj must not be null.
			obj.Id = Id;
			obj.Name = Name;
			obj.Type = Type;
			return obj;
		}

		/// <summary>
		/// Performs a deep clone of the object.
		/// </summary>
		/// <returns>A deep clone.</returns>
		public virtual Object DeepClone()
		{
			// A new base instance is supplied here; a derived type overriding DeepClone would pass
			// its own instance to the overload above.
			return DeepClone(new Thermometer());
		}
	}
    
	/// <summary>
	/// Device Time Settings structure.
	/// </summary>
	[DataContract]
	[Api(Description = "Device time settings.")]
	public class TimeSettings : IEquatable<TimeSettings>, IDeepCloneable
	{

		/// <summary>
		/// Device's current time zone.
		/// </summary>
		[DataMember]
		[ApiMember(Name = "TimeZone", Description = "Device time zone.")]
		[ApiAllowableValues("TimeZone", typeof(DeviceTimeZone))]
		public DeviceTimeZone TimeZone { get; set; } = DeviceTimeZone.America_Toronto;

		/// <summary>
		/// Network Time Protocol server used for clock synchro (if connected to Internet)
		/// </summary>
		[DataMember]
		[ApiMember(Name = "NTPServerAddress", Description = "NTP (Network Time Protocol) server address.")]
		public String NTPServerAddress { get; set; } = string.Empty;

		/// <summary>
		/// Reference UTC time of the device in NTP mode.
		/// </summary>
		[DataMember]
		[ApiMember(Name = "ReferenceTimeUtc", Description = "Reference UTC time.")]
		public SystemTime ReferenceTimeUtc { get; set; }

		/// <summary>
		/// Allows user to use == operator. Compares LHS and RHS to check if the objects are same.
		/// </summary>
		/// <param name="left">This object, the LHS object to be compared with the rhs object.</param>
		/// <param name="right">Any Object that is the target for the comparison object.</param>
		/// <returns>Boolean indicating whether or not the objects are equal.</returns>
		public static bool operator ==(TimeSettings left, TimeSettings right)
		{
			// Null on the left falls back to whether right is null, so two nulls are equal.
			return left?.Equals(right) ?? ReferenceEquals(right, null);
		}

		/// <summary>
		/// Allows user to use != operator. Compares LHS and RHS to check if the objects are different.
		/// </summary>
		/// <param name="left">This object, the LHS object to be compared with the rhs object.</param>
		/// <param name="right">Any Object that is the target for the comparison object.</param>
		/// <returns>Boolean indicating whether or not the objects are different.</returns>
		public static bool operator !=(TimeSettings left, TimeSettings right)
		{
			return !(left == right);
		}

		/// <inheritdoc */>
		public override bool Equals(Object obj)
		{
			return Equals(obj as TimeSettings);
		}

		/// <summary>
		/// Compares two objects to check if they are different or not.
		/// This function compares all the values inside the object to check their difference.
		/// </summary>
		/// <param name="other">This is the second object to compare with.</param>
		/// <returns>true if objects have the same values inside, false otherwise.</returns>
		public bool Equals(TimeSettings other)
		{
			// Here the reference test runs before the null test; when both are the same reference
			// it returns true, otherwise a null other returns false below.
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			if (ReferenceEquals(other, null))
			{
				return false;
			}

			// NTPServerAddress is compared by string value, and its initial value is an empty
			// string rather than null.
			return TimeZone == other.TimeZone &&
				NTPServerAddress == other.NTPServerAddress &&
				ReferenceTimeUtc == other.ReferenceTimeUtc;
		}

		/// <inheritdoc */>
		public override int GetHashCode()
		{
			return new HashCodeBuilder()
				   .Add(TimeZone)
				   .Add(NTPServerAddress)
				   .Add(ReferenceTimeUtc);
		}

		/// <summary>
		/// Performs a deep clone of the object.
		/// </summary>
		/// <returns>A deep clone.</returns>
		public virtual Object DeepClone()
		{
			// The string and the other members are assigned directly; strings are immutable, so
			// sharing them between the copies is harmless.
			return new TimeSettings
			{
				TimeZone = TimeZone,
				NTPServerAddress = NTPServerAddress,
				ReferenceTimeUtc = ReferenceTimeUtc
			};
		}
	    
		/// <inheritdoc */>
		public override String ToString()
		{
			// The interpolated string is built before string.Format sees it, so the invariant
			// culture is not applied to the interpolated values, and any brace in the resulting
			// text is read by Format as a format item.
			return string.Format(CultureInfo.InvariantCulture, 
                $"Timezone = {TimeZone.ToString()} NTP Address = {NTPServerAddress} Reference Time (UTC) = {ReferenceTimeUtc}");
		}
	}

    /// <summary>
    /// Device Generic Information.
    /// </summary>
    [DataContract]
    [Api(Description = "Device Generic Information.")]
    public class GenericInformation : IDeepCloneable, IEquatable<GenericInformation>
    {
        /// <summary>
        /// CPU configuration.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "CPUConfiguration", Description = "The CPU configuration on the board.")]
        [ApiAllowableValues("CPUConfiguration", typeof(CPUConfiguration))]
        public CPUConfiguration CPUConfiguration { get; set; }

        /// <summary>
        /// Device Max Aperture size.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "MaximumApertureSize", Description = "Device Max Aperture size (in megabytes).")]
        public int MaximumApertureSize { get; set; }

        /// <summary>
        /// Device Ethernet Interface information.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "EthernetInterface1", Description = "Device Network Specific Ethernet interface information.")]
        public EthernetInterfaceInformation EthernetInterface1 { get; set; }

        /// <summary>
        /// Device Maximum Temperature.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "MaximumTemperature", Description = "Device Maximum Temperature.")]
        public double MaximumTemperature { get; set; }

        /// <summary>
        /// Allows user to use == operator check if LHS and RHS values are equal.
        /// </summary>
        /// <param name="left">This is the left hand side object of the equals comparison.</param>
        /// <param name="right">This is the right hand side object of the equals comparison.</param>
        /// <returns>true if LHS and RHS are same.</returns>
        public static bool operator ==(GenericInformation left, GenericInformation right)
        {
            // Null on the left falls back to whether right is null, so two nulls are equal.
            return left?.Equals(right) ?? ReferenceEquals(right, null);
        }

        /// <summary>
        /// Allows user to use != operator check if LHS and RHS values are not equal.
        /// </summary>
        /// <param name="left">This is the left hand side object of the equals comparison.</param>
        /// <param name="right">This is the right hand side object of the equals comparison.</param>
        /// <returns>true if LHS and RHS are NOT same.</returns>
        public static bool operator !=(GenericInformation left, GenericInformation right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implementation of IEquatable. Compares two GenericInformation objects to see equality.
        /// </summary>
        /// <param name="other">This is the object to compare to.</param>
        /// <returns>true if objects are equal, false otherwise.</returns>
        public bool Equals(GenericInformation other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // EthernetInterface1 is compared with ==, which uses EthernetInterfaceInformation's
            // own operator if it defines one and reference identity otherwise.
            return CPUConfiguration == other.CPUConfiguration &&
                   MaximumApertureSize == other.MaximumApertureSize &&
                   EthernetInterface1 == other.EthernetInterface1 &&
                   MaximumTemperature == other.MaximumTemperature;
        }

        /// <inheritdoc */>
        public override bool Equals(Object obj) => Equals(obj as GenericInformation);

        /// <inheritdoc */>
        public override int GetHashCode()
        {
            return new HashCodeBuilder().Add(CPUConfiguration).Add(MaximumApertureSize).Add(EthernetInterface1).Add(MaximumTemperature);
        }

        /// <summary>
        /// Performs a deep clone of the object.
        /// </summary>
        /// <returns>A deep clone.</returns>
        public object DeepClone()
        {
            // The Ethernet interface is cloned so the copy does not share it; a null interface
            // stays null through the null-conditional.
            return this == null ? null : new GenericInformation
            {
                CPUConfiguration = CPUConfiguration,
                MaximumApertureSize = MaximumApertureSize,
                EthernetInterface1 = EthernetInterface1?.DeepCloneInferred(),
                MaximumTemperature = MaximumTemperature,
            };
        }
    }

    /// <summary>
    /// Device Version Information.
    /// </summary>
    [DataContract]
    [Api(Description = "Device version Information.")]
    public class InformationVersions : IEquatable<InformationVersions>, IDeepCloneable
    {
        /// <summary>
        /// Device AV Proc Revision.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "AVProcRevision", Description = "Device AudioVideo processor revision.")]
        public int AVProcRevision { get; set; }

        /// <summary>
        /// Device Firmware Revision.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "FirmwareRevision", Description = "Device Firmware revision.")]
        public string FirmwareRevision { get; set; }

        /// <summary>
        /// Device Image Version.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "ImageVersion", Description = "Device Image version.")]
        public string ImageVersion { get; set; }

        /// <summary>
        /// Device PINS Version.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "PINSReleaseDate", Description = "Release date of the PINS structure.")]
        public string PINSReleaseDate { get; set; }

        /// <summary>
        /// Allows user to use == operator to check if LHS and RHS are equal.
        /// </summary>
        /// <param name="left">This is the left hand side object of the == comparison.</param>
        /// <param name="right">This is the right hand side object of the == comparison.</param>
        /// <returns>true if LHS and RHS are equal.</returns>
        public static bool operator ==(InformationVersions left, InformationVersions right)
        {
            // Null on the left falls back to whether right is null, so two nulls are equal.
            return left?.Equals(right) ?? ReferenceEquals(right, null);
        }

        /// <summary>
        /// Allows user to use != operator to check if LHS and RHS are NOT equal.
        /// </summary>
        /// <param name="left">This is the left hand side object of the != comparison.</param>
        /// <param name="right">This is the right hand side object of the != comparison.</param>
        /// <returns>true if LHS and RHS are NOT equal.</returns>
        public static bool operator !=(InformationVersions left, InformationVersions right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implementation of IEquatable. Compares two InformationVersions objects to see equality.
        /// </summary>
        /// <param name="other">This is the object to compare to.</param>
        /// <returns>Boolean indicating whether both objects are equal.</returns>
        public bool Equals(InformationVersions other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The three strings are compared by value; a null string equals only another null.
            return AVProcRevision == other.AVProcRevision &&
                   FirmwareRevision == other.FirmwareRevision &&
                   ImageVersion == other.ImageVersion &&
                   PINSReleaseDate == other.PINSReleaseDate;

        }

        /// <inheritdoc */>
        public override bool Equals(Object obj) => Equals(obj as InformationVersions);

        /// <inheritdoc */>
        public override int GetHashCode()
        {
            return new HashCodeBuilder()
                   .Add(AVProcRevision)
                   .Add(FirmwareRevision)
                   .Add(ImageVersion)
                   .Add(PINSReleaseDate);
        }

        /// <summary>
        /// Performs a deep clone of the object.
        /// </summary>
        /// <returns>A deep clone.</returns>
        public object DeepClone()
        {
            return this == null ? null : new InformationVersions
            {
                AVProcRevision = AVProcRevision,
                FirmwareRevision = FirmwareRevision,
                ImageVersion = ImageVersion,
                PINSReleaseDate = PINSReleaseDate
            };
        }
    }

    /// <summary>
    /// Device Pipeline Information.
    /// </summary>
    [DataContract]
    [Api(Description = "Device Pipeline information.")]
    public class PipelineInformation : IEquatable<PipelineInformation>, IDeepCloneable
    {
        /// <summary>
        /// Device Pipeline Outputs.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "OutputsInformation", Description = "Collection of Device Output information.", AllowMultiple = true)]
        public OutputInformation[] OutputsInformation { get; set; }

        /// <summary>
        /// Allows user to use == operator to check if LHS and RHS are equal.
        /// </summary>
        /// <param name="left">This is the left hand side object of the == comparison.</param>
        /// <param name="right">This is the right hand side object of the == comparison.</param>
        /// <returns>true if LHS and RHS are equal.</returns>
        public static bool operator ==(PipelineInformation left, PipelineInformation right)
        {
            // Null on the left falls back to whether right is null, so two nulls are equal.
            return left?.Equals(right) ?? ReferenceEquals(right, null);
        }

        /// <summary>
        /// Allows user to use != operator to check if LHS and RHS are NOT equal.
        /// </summary>
        /// <param name="left">This is the left hand side object of the != comparison.</param>
        /// <param name="right">This is the right hand side object of the != comparison.</param>
        /// <returns>true if LHS and RHS are NOT equal.</returns>
        public static bool operator !=(PipelineInformation left, PipelineInformation right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implementation of IEquatable. Compares two PipelineInformation objects to see equality.
        /// </summary>
        /// <param name="other">This is the object to compare to.</param>
        /// <returns>Boolean indicating whether both objects are equal.</returns>
        public bool Equals(PipelineInformation other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            var outputs = OutputsInformation;

            // A null array equals only another null, never an empty array.
            if (outputs == null)
            {
                return other.OutputsInformation == null;
            }

            // Order matters: the same outputs in a different order are unequal. The elements are
            // compared with OutputInformation's Equals.
            return other.OutputsInformation != null && outputs.SequenceEqual(other.OutputsInformation);
        }

        /// <inheritdoc */>
        public override bool Equals(Object obj)
        {
            return Equals(obj as PipelineInformation);
        }

        /// <inheritdoc */>
        public override int GetHashCode()
        {
            // The array contributes element by element in order, matching Equals, so equal
            // contents hash alike.
            return
                new HashCodeBuilder()
                    .Add(OutputsInformation);
        }

        /// <summary>
        /// Performs a deep clone of the object.
        /// </summary>
        /// <returns>A deep clone.</returns>
        public object DeepClone()
        {
            if (this == null)
            {
                return null;
            }

            var pipelineInformation = new PipelineInformation();
            // Each output is cloned through its own DeepClone, so the copy shares no
            // OutputInformation instances with this one. A null array stays null, and a null
            // element would throw here because DeepClone is called on it directly.
            pipelineInformation.OutputsInformation = OutputsInformation?.Select(p => p.DeepClone() as OutputInformation).ToArray();
            return pipelineInformation;
        }
    }
}
