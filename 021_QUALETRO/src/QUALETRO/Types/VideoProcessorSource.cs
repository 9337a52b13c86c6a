/*
 * Models a module whose CanConnect accepts only a VideoCapture on its In side and only an
 * AVProcessor on its Out side. In and Out hold references to the linked modules, but equality and
 * hashing use only the ModuleBase result and ignore those links. ToString shows each link's
 * ModuleID, or "None" when the link is unset.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    ///     Video procssor source module.
    /// </summary>
    [DataContract]
    public class VideoProcessorSource : ModuleBase<VideoProcessorSourceSettings>, IInModule, IOutModule, IEquatable<VideoProcessorSource>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="VideoProcessorSource"/> class.
        /// </summary>
        public VideoProcessorSource()
        {
        }

        /// <summary>
        ///     Input module.
        /// </summary>
        [DataMember]
        public IModule In { get; set; }

        /// <summary>
        ///     Output module.
        /// </summary>
        [DataMember]
        public IModule Out { get; set; }

        /// <inheritdoc />
        public static bool operator ==(VideoProcessorSource left, VideoProcessorSource right)
        {
            // The same reference, including two nulls, is equal; a single null is unequal.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if ((left is null) || (right is null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(VideoProcessorSource left, VideoProcessorSource right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as VideoProcessorSource);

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

            // The exact type check keeps derived types unequal, so the cast at the end cannot
            // yield null.
            if(GetType() != other.GetType())
            {
                return false;
            }

            return Equals(other as VideoProcessorSource);
        }

        /// <inheritdoc />
        public bool Equals(VideoProcessorSource other)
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

            // No fields of its own are compared. In and Out are skipped, so two sources linked to
            // different modules are equal when the base data matches.
            return base.Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Returns the base hash unchanged, which is consistent with Equals ignoring In and
            // Out.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var properties = base.ToString();
            // Prints only the ModuleID of each link, not the linked module itself.
            properties += string.Format(CultureInfo.InvariantCulture, ", Input = {0}, Output = {1}", In?.ModuleID.ToString() ?? "None",
                                                                             Out?.ModuleID.ToString() ?? "None");
            return properties;
        }

        /// <inheritdoc />
        public override object DeepClone() => DeepClone(new VideoProcessorSource());

        /// <summary>
        /// Uses exact type matches, and any other endpoint value refuses the connection.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            switch(endPoint)
            {
                case ModuleEndpoint.In:
                    return moduleType == typeof(VideoCapture);
                case ModuleEndpoint.Out:
                    return moduleType == typeof(AVProcessor);
                default:
                    return false;
            }
        }
    }
}
