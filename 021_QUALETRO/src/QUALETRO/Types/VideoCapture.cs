/*
 * Describes a capture module that carries VideoCaptureSettings, a device port index and a list of
 * output modules. Equality, hashing and cloning each add PortIndex on top of the ModuleBase
 * result, while Outs appears only in ToString. CanConnect refuses every input and accepts only a
 * VideoProcessorSource on the output side.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    ///     Video capture module.
    /// </summary>
    [DataContract]
    public class VideoCapture : ModuleBase<VideoCaptureSettings>, IOutModules, IEquatable<VideoCapture>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="VideoCapture"/> class.
        /// </summary>
        public VideoCapture()
        {
            // DataContractSerializer does not run constructors, so a deserialized instance may
            // still hold null here; ToString guards against that.
            Outs = new List<IModule>();
        }

        /// <summary>
        ///     The index designating which device to use.
        /// </summary>
        [DataMember]
        public int PortIndex { get; set; }

        /// <summary>
        ///     Output modules.
        /// </summary>
        [DataMember]
        public List<IModule> Outs { get; set; }

        /// <inheritdoc />
        public static bool operator ==(VideoCapture left, VideoCapture right)
        {
            // The same reference, including two nulls, is equal; a single null is unequal;
            // otherwise Equals decides.
            if(ReferenceEquals(left, right))
            {
                return true;
            }

            if((left is null) || (right is null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(VideoCapture left, VideoCapture right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as VideoCapture);

        /// <inheritdoc />
        public override bool Equals(IModule other)
        {
            if(other is null)
            {
                return false;
            }

            if(ReferenceEquals(this, other))
            {
                return true;
            }

            // Exact runtime type check: a subclass instance never equals a plain VideoCapture,
            // even when its fields are identical.
            if(GetType() != other.GetType())
            {
                return false;
            }

            // The type check above guarantees that this cast is not null.
            return Equals(other as VideoCapture);
        }
        
        /// <inheritdoc />
        public bool Equals(VideoCapture other)
        {
            if(other is null)
            {
                return false;
            }

            if(ReferenceEquals(this, other))
            {
                return true;
            }

            if(GetType() != other.GetType())
            {
                return false;
            }

            // Outs is left out, so two captures wired to different outputs still compare equal.
            return base.Equals(other) && (PortIndex == other.PortIndex);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();

            // Shifts left by two, ORs in the top two bits and lets int overflow wrap. For example,
            // 0x40000001 becomes 0x00000005, and adding a PortIndex of 3 makes it 8.
            hash = (hash << 2) | (hash >> (32-2));
            hash += PortIndex.GetHashCode();

            return hash;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var properties = base.ToString();
            // Count falls back to "0" when Outs is null; the ID text comes from
            // FormatIDsFromModuleCollection.
            properties += string.Format(CultureInfo.InvariantCulture, ", Port index = {0}, {1} Outputs: {2}", PortIndex,
                                                                    Outs?.Count.ToString() ?? "0",
                                                                    FormatIDsFromModuleCollection(Outs));
            return properties;
        }
		
        /// <inheritdoc />
        public override object DeepClone() => DeepClone(new VideoCapture());

        /// <summary>
        /// Uses an exact type match, so types derived from VideoProcessorSource are refused on the
        /// output side.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            switch(endPoint)
            {
                case ModuleEndpoint.In:
                    return false;
                case ModuleEndpoint.Out:
                    return moduleType == typeof(VideoProcessorSource);
                default:
                    return false;
            }
        }
        
        /// <summary>
        ///     Duplicates an instance of <see cref="VideoCapture" />.
        /// </summary>
        /// <param name="obj">The item to copy.</param>
        /// <returns>A copy of the item.</returns>
        protected VideoCapture DeepClone(VideoCapture obj)
        {
            if (obj == null)
            {
                return null;
            }

            // The base copy runs first. This method copies only PortIndex itself, so Outs in the
            // clone is whatever the base copy or the constructor left.
            base.DeepClone(obj);
            obj.PortIndex = PortIndex;

            return obj;
        }
    }
}
