/*
 * Represents a pipeline module that receives video from an upstream source and feeds a
 * VideoLayout, adding In and Out links to the settings-bearing module base. CanConnect enforces
 * the allowed neighbours: the input type must be assignable to IVideoSource, and the output type
 * must be exactly VideoLayout. Equality, hashing and cloning are delegated to ModuleBase, so what
 * counts as equal is decided there. The typed Equals, the IModule overload and the operators all
 * lead to that base comparison.
 */
using System;
using System.Reflection;
using HashCodeBuilder = QUALETRO.Types.Utilities.HashCodeBuilder;
using System.Runtime.Serialization;
using ServiceStack;

namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// VideoPanel multimedia library "pipeline" module.
    /// </summary>
    [DataContract]
    [Api(Description = "A VideoPanel Pipeline module.")]
    public class VideoPanel : ModuleBase<VideoPanelSettings>, IInModule, IOutModule, IEquatable<VideoPanel>
    {
        /// <summary>
        /// See <see cref="IOutModule.Out" />
        /// </summary>
        [DataMember]
        [ApiMember(Name = nameof(Out), Description = "The module connected at the output of this module. The VideoPanel.Out can be a VideoLayout module.")]
        public IModule Out { get; set; }

        /// <summary>
        /// See <see cref="IInModule.In" />
        /// </summary>
        [DataMember]
        [ApiMember(Name = nameof(In), Description = "The module connected at the input of this module. The VideoPanel.In can be either a Decoder or TextLine module.")]
        public IModule In { get; set; }

        #region Equals

        /// <summary>
        /// Equality operator.
        /// </summary>
        public static bool operator == (VideoPanel left, VideoPanel right)
        {
            // A null left yields true only when right is null too, and the object cast prevents
            // recursion into this operator.
            return left?.Equals(right) ?? (object) right == null;
        }

        /// <summary>
        /// Inequality operator.
        /// </summary>
        public static bool operator != (VideoPanel left, VideoPanel right)
        {
            return !(left == right);
        }
        
        /// </inheritdoc>
        public override bool Equals(object obj)
        {
            return Equals(obj as VideoPanel);
        }

        /// </inheritdoc>
        public override bool Equals(IModule obj)
        {
            // Comparisons made through the IModule interface are routed to the typed overload, so
            // any module that is not a VideoPanel becomes null and compares unequal.
            return Equals(obj as VideoPanel);
        }

        /// </inheritdoc>
        public bool Equals(VideoPanel other)
        {
            if ((object) this == other)
            {
                return true;
            }

            //If the other instance is null, then the instances are guaranteed to be different. 
            if ((object) other == null)
            {
                return false;
            }
            
            // Once reference and null cases are handled, the base class comparison gives the
            // result.
            return base.Equals(other);
        }

        #endregion

        /// </inheritdoc>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            // The In endpoint accepts any type assignable to IVideoSource, including implementers
            // and subclasses. The Out endpoint accepts only VideoLayout itself, so a type derived
            // from VideoLayout returns false.
            return (endPoint == ModuleEndpoint.In   && typeof(IVideoSource).GetTypeInfo().IsAssignableFrom(moduleType.GetTypeInfo())) || 
                   (endPoint == ModuleEndpoint.Out  && moduleType == typeof(VideoLayout));
        }

        #region Overrides of IDeepCloneable

        /// <inheritdoc/>
        public override object DeepClone()
        {
            // An empty VideoPanel is created and handed to the base overload, which fills it from
            // this instance.
            return DeepClone(new VideoPanel());
        }

        #endregion

        #region Overrides of Object

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Overridden together with Equals so the hash stays tied to the same base-class
            // comparison.
            return base.GetHashCode();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // The output appends ", Input = X, Output = Y" to the base text, and string.Format
            // renders a null link as empty.
            return base.ToString() + ", " +
                string.Format("Input = {0}, ", In) +
                string.Format("Output = {0}", Out);
        }

        #endregion
    }
}
