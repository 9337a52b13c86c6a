/*
 * Holds a device's fixed identity and capacity data (serial and product strings, PCI identifiers,
 * PCB details, memory sizes, processor count, component flags, byte totals and a thermometer
 * array) as a data contract described through ServiceStack API attributes. Equals, GetHashCode and
 * DeepClone each walk the same seventeen properties, so a property added to the class must be
 * added to all three or comparisons and copies will ignore it. The equality operators go through
 * the typed Equals. The Thermometers array is compared element by element and cloned through each
 * Thermometer's own DeepClone.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using QUALETRO.Types.Utilities;
using System.Linq;
using DataMember = System.Runtime.Serialization.DataMemberAttribute;
using DataContract = System.Runtime.Serialization.DataContractAttribute;

namespace QUALETRO.Types.Decoder.ContextDetails
{
    /// <summary>
    /// Represents the full copy of the device static information
    /// This is a read only field and cannot be modified
    /// </summary>
    [@DataContract]
    [Api(Description = "Device static information (cannot be changed).")]
    public class StaticInformation : IEquatable<StaticInformation>, IDeepCloneable
    {
        /// <summary>
        /// Creates an instance of StaticInformation Class.
        /// </summary>
        public StaticInformation()
        {
        }

        /// <summary>
        /// Serial number
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "SerialNumber", Description = "Device Serial Number.")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Full product name
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "ProductName", Description = "Device Product Name.")]
        public string ProductName { get; set; }

        /// <summary>
        /// Codec Device Type
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "DeviceType", Description = "Device Type.")]
        [ApiAllowableValues("DeviceType", typeof(DeviceType))]
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// Device PCI vendor identification number
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "VendorID", Description = "Device PCI Vendor ID.")]
        public int VendorID { get; set; }

        /// <summary>
        /// Device PCI device identification number
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "DeviceID", Description = "PCI Device ID.")]
        public int DeviceID { get; set; }

        /// <summary>
        /// Device PCI subsystem identification number
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "SubsystemID", Description = "Device PCI Subsystem ID.")]
        public int SubsystemID { get; set; }

        /// <summary>
        /// PCB part number
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "PCBNumber", Description = "Device PCB identification number.")]
        public string PCBNumber { get; set; }

        /// <summary>
        /// PCB revision
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "PCBRevision", Description = "Device PCB revision.")]
        public string PCBRevision { get; set; }

        /// <summary>
        /// Video card's local memory size (in megabytes).
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "LocalMemorySize", Description = "Device Local video memory size (in megabytes).")]
        public int LocalMemorySize { get; set; }

        /// <summary>
        /// Device System memory size (in megabytes).
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "SystemMemorySize", Description = "Device System memory size (in megabytes).")]
        public int SystemMemorySize { get; set; }

        /// <summary>
        /// AudioVideo processors count on the board
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "AVProcCount", Description = "AudioVideo processor count on the board.")]
        public int AVProcCount { get; set; }

        /// <summary>
        /// Support for the protocol components
        /// </summary>
        [@DataMember(IsRequired = true)]
        [ApiMember(IsRequired = true, Name = "Components", Description = "Device Physical components.")]
        [ApiAllowableValues("Components", typeof(UnitComponents))]
        public UnitComponents Components { get; set; }

        /// <summary>
        /// The total number of bytes for the CPU (RAM).
        /// </summary>
        [@DataMember(IsRequired = false)]
        [ApiMember(IsRequired = false, Name = "TotalBytesForCPU", Description = "Total number of bytes for the CPU (RAM).")]
        public UInt64 TotalBytesForCPU { get; set; }

        /// <summary>
        /// The total number of bytes that are available in local memory low portion (0-4G).
        /// </summary>
        [@DataMember(IsRequired = false)]
        [ApiMember(IsRequired = false, Name = "TotalBytesInLocalPhysicalLow", Description = "Total number of bytes for the physical local low heap video memory.")]
        public UInt64 TotalBytesInLocalPhysicalLow { get; set; }

        /// <summary>
        /// The total number of bytes that are available in local memory high portion (4G-localsize).
        /// </summary>
        [@DataMember(IsRequired = false)]
        [ApiMember(IsRequired = false, Name = "TotalBytesInLocalPhysicalHigh", Description = "Total number of bytes for the physical local high heap video memory.")]
        public UInt64 TotalBytesInLocalPhysicalHigh { get; set; }

        /// <summary>
        /// Total number of bytes on the disk drive.
        /// </summary>
        [@DataMember(IsRequired = false)]
        [ApiMember(IsRequired = false, Name = "TotalBytesOnDisk", Description = "Total number of bytes on the disk drive.")]
        public UInt64 TotalBytesOnDisk { get; set; }

        /// <summary>
        /// Device Thermometers collection
        /// </summary>
        [@DataMember(IsRequired = false)]
        [ApiMember(IsRequired = false, Name = "Thermometer", Description = "Collection of device thermometers.", AllowMultiple = true)]
        public Thermometer[] Thermometers { get; set; }

        /// <inheritdoc />
        public static bool operator ==(StaticInformation left, StaticInformation right)
        {
            // If left is non-null, its Equals decides. If left is null, the ?. yields null and the
            // ?? fallback is true only when right is also null, so null == null is true and null
            // == x is false without dereferencing either side.
            return left?.Equals(right) ?? !(right is object);
        }

        /// <inheritdoc />
        public static bool operator !=(StaticInformation left, StaticInformation right)
        {
            // Defined as the negation of == so the two operators always agree, including for null
            // operands.
            return !(left == right);
        }

        /// <inheritdoc />
        public bool Equals(StaticInformation other)
        {
            // A null argument is never equal to an existing instance. This also covers
            // Equals(object) being given another type, which the as cast turns into null.
            if (other is null)
            {
                return false;
            }

            // A same-reference shortcut that skips the field-by-field comparison below.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Strings compare by value with ordinal semantics through ==, and enums and numbers
            // compare by value. Thermometers are equal when they are the same reference (which
            // includes both null), or when both are non-null with equal elements in the same order
            // under Thermometer's default equality. A null array and an empty array are not equal,
            // and neither are two arrays holding the same readings in a different order.
            return SerialNumber == other.SerialNumber &&
                ProductName == other.ProductName &&
                DeviceType == other.DeviceType &&
                VendorID == other.VendorID &&
                DeviceID == other.DeviceID &&
                SubsystemID == other.SubsystemID &&
                PCBNumber == other.PCBNumber &&
                PCBRevision == other.PCBRevision &&
                LocalMemorySize == other.LocalMemorySize &&
                SystemMemorySize == other.SystemMemorySize &&
                AVProcCount == other.AVProcCount &&
                Components == other.Components &&
                TotalBytesForCPU == other.TotalBytesForCPU &&
                TotalBytesInLocalPhysicalLow == other.TotalBytesInLocalPhysicalLow &&
                TotalBytesInLocalPhysicalHigh == other.TotalBytesInLocalPhysicalHigh &&
                TotalBytesOnDisk == other.TotalBytesOnDisk &&
                (Thermometers == other.Thermometers || (Thermometers != null && other.Thermometers != null && Thermometers.SequenceEqual(other.Thermometers)));
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // The as cast turns null and any object of another type into null, which the typed
            // Equals reports as unequal.
            return Equals(obj as StaticInformation);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Combines the same properties that Equals compares, in the same order, starting from
            // a seed of zero. Objects that are equal under Equals must produce equal hashes, so
            // this list and the Equals list have to stay in step.
            var hashBuilder = new HashCodeBuilder(0);

            hashBuilder.Add(SerialNumber);
            hashBuilder.Add(ProductName);
            hashBuilder.Add(DeviceType);
            hashBuilder.Add(VendorID);
            hashBuilder.Add(DeviceID);
            hashBuilder.Add(SubsystemID);
            hashBuilder.Add(PCBNumber);
            hashBuilder.Add(PCBRevision);
            hashBuilder.Add(LocalMemorySize);
            hashBuilder.Add(SystemMemorySize);
            hashBuilder.Add(AVProcCount);
            hashBuilder.Add(Components);
            hashBuilder.Add(TotalBytesForCPU);
            hashBuilder.Add(TotalBytesInLocalPhysicalLow);
            hashBuilder.Add(TotalBytesInLocalPhysicalHigh);
            hashBuilder.Add(TotalBytesOnDisk);
            // The array reference itself is handed to the builder, so how it is hashed is up to
            // HashCodeBuilder, while Equals compares the array contents.
            hashBuilder.Add(Thermometers);

            // The builder is returned directly, so the int result comes from a conversion to int
            // that HashCodeBuilder defines.
            return hashBuilder;
        }

        /// <inheritdoc />
        public object DeepClone()
        {
            if (this is null)
            {
                return null;
            }

            // Value-type and string properties are copied by assignment. Strings are immutable, so
            // the clone cannot be changed through the instances it shares with the original.
            var staticInformation = new StaticInformation
            {
                SerialNumber = SerialNumber,
                ProductName = ProductName,
                DeviceType = DeviceType,
                VendorID = VendorID,
                DeviceID = DeviceID,
                SubsystemID = SubsystemID,
                PCBNumber = PCBNumber,
                PCBRevision = PCBRevision,
                LocalMemorySize = LocalMemorySize,
                SystemMemorySize = SystemMemorySize,
                AVProcCount = AVProcCount,
                Components = Components,
                TotalBytesForCPU = TotalBytesForCPU,
                TotalBytesInLocalPhysicalLow = TotalBytesInLocalPhysicalLow,
                TotalBytesInLocalPhysicalHigh = TotalBytesInLocalPhysicalHigh,
                TotalBytesOnDisk = TotalBytesOnDisk
            };

            // A null Thermometers array stays null. Otherwise a new array is built from each
            // element's DeepClone, so the clone does not share Thermometer objects with the
            // original. A null element would throw here, and an element whose DeepClone returns
            // something other than a Thermometer becomes null through the as cast.
            staticInformation.Thermometers = Thermometers?.Select(p => p.DeepClone() as Thermometer)
                .ToArray();

            // Returned as object to satisfy IDeepCloneable, so a caller must cast it back to
            // StaticInformation to use the typed properties.
            return staticInformation;
        }
    }
}
