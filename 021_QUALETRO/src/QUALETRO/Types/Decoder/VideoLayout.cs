/*
 * Describes a layout module that combines any number of VideoPanel inputs and sends them to any
 * number of LocalVideoOut outputs. Both link lists start empty. Equality and hashing come from the
 * base module only, and cloning goes through the inherited DeepClone overload.
 */
namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ServiceStack;

    /// <summary>
    /// Defines the <see cref="VideoLayout" />.
    /// </summary>
    [DataContract]
    [Api(Description = "The VideoLayout Pipeline module.")]
    public class VideoLayout : ModuleBase<VideoLayoutSettings>, IInModules, IModule, IDeepCloneable, IEquatable<IModule>, IOutModules, IEquatable<VideoLayout>
    {
        [DataMember]
        [ApiMember(Name = "Ins", Description = "A collection of modules connected at the input of this module. The VideoLayout.Ins can be one or many VideoPanel modules.", AllowMultiple = true)]
        public List<IModule> Ins { get; set; } = new List<IModule>();

        [DataMember]
        [ApiMember(Name = "Outs", Description = "A collection of modules connected at the output of this module. The VideoLayout.Outs can be one or many LocalVideoOut modules.", AllowMultiple = true)]
        public List<IModule> Outs { get; set; } = new List<IModule>();

        /// <summary>
        /// With a null left side the result is whether right is also null; otherwise Equals
        /// decides.
        /// </summary>
        public static bool operator ==(VideoLayout left, VideoLayout right)
        {
            return left?.Equals(right) ?? right is null;
        }

        public static bool operator !=(VideoLayout left, VideoLayout right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as VideoLayout);
        }

        /// <summary>
        /// Any IModule that is not a VideoLayout becomes null through the cast and so compares
        /// false.
        /// </summary>
        public override bool Equals(IModule obj)
        {
            return Equals(obj as VideoLayout);
        }

        /// <summary>
        /// Ins and Outs are not compared here, so the links take part in equality only if
        /// base.Equals includes them.
        /// </summary>
        public bool Equals(VideoLayout other)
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

        /// <summary>
        /// Inputs must be exactly VideoPanel and outputs exactly LocalVideoOut; any other endpoint
        /// or type is refused.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            return (endPoint == ModuleEndpoint.In && moduleType == typeof(VideoPanel))
                || (endPoint == ModuleEndpoint.Out && moduleType == typeof(LocalVideoOut));
        }

        public override object DeepClone()
        {
            return DeepClone(new VideoLayout());
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // A null list is counted as 0, and the IDs of each list are formatted by
            // FormatIDsFromModuleCollection.
            return base.ToString() + ", "
                + string.Format("Inputs ({0}) = {1}", Ins?.Count ?? 0, FormatIDsFromModuleCollection(Ins))
                + string.Format("Outputs ({0}) = {1}", Outs?.Count ?? 0, FormatIDsFromModuleCollection(Outs));
        }
    }
}
