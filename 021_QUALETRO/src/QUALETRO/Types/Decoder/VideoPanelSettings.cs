using System;
using HashCodeBuilder = QUALETRO.Types.Utilities.HashCodeBuilder;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;

namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// Video panel settings. (Reference Device API Specification T16).
    /// </summary> 
    [DataContract]
    [Api(Description = "The Video Panel Settings.")]
    public class VideoPanelSettings : IEquatable<VideoPanelSettings>, IDeepCloneable
    {
        #region Local data fields

        /// <summary>
        /// Defines the portion of the source stream to use (normalized, from 0.0 to 1.0).
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(SourceRegion), Description = "The portion of the source stream to use (in a normalized coordinate space: from 0.0 to 1.0).")]
        public RectangleDouble SourceRegion { get; set; } = RectangleDouble.Default;

        /// <summary>
        /// Opacity of the panel. If set to 0, the panel is not visible. If set to 1000, the panel is fully solid and opaque.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(Opacity), Description = "Used to set the Opacity of the source when drawn on the processing surface. Integer between 0 and 1000. A value of 0 is completely transparent while a value of 1000 (default) is completely opaque.")]
        public int Opacity { get; set; } = 1000;

        /// <summary>
        /// Defines how the source is to be pivoted when drawn on the processing surface.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(Pivot), Description = "Defines how the source is to be pivoted when drawn on the processing surface. Default is None (0).")]
        [ApiAllowableValues(nameof(Pivot), typeof(Pivot))]
        public Pivot Pivot { get; set; }

        /// <summary>
        /// Defines how the source is to be flipped when drawn on the processing surface.
        /// </summary> 
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(Flip), Description = "Defines how the source is to be flipped when drawn on the processing surface. Default is Do not Flip.")]
        [ApiAllowableValues(nameof(Flip), typeof(Flip))]
        public Flip Flip { get; set; }

        /// <summary>
        /// How the source should be scaled within the destination rectangle.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(ScalingType), Description = "Defines the scaling to use on the source when drawn on the processing surface. Default is Scale to Fit.")]
        [ApiAllowableValues(nameof(ScalingType), typeof(ScalingType))]
        public ScalingType ScalingType { get; set; } = ScalingType.ScaleToFit;

        /// <summary>
        /// Image correction properties to use for this stream.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(ProcAmps), Description = "Defines the processor amplification on the source when drawn on the processing surface. Defaults are (Brightness = 500, Contrast = 500, Saturation = 500, and Hue = 0).")]
        public ProcAmps ProcAmps { get; set; } = new ProcAmps();

        /// <summary>
        /// Defines the "Z Order" of the source within the processing surface's composition.
        /// </summary> 
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(ZOrder), Description = "Defines the source Z Order in the processing surface composition. Source content with a higher Z order is drawn over source content with a lower Z order. Default is zero (0).")]
        public int ZOrder { get; set; }
        
        /// <summary>
        /// Defines the destination rectangle of the source within the processing surface's composition.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(LayoutRect), Description = "Defines the destination rectangle of the source in the VideoLayout coordinate space (in a normalized coordinate space: from 0.0 to 1.0). Default (0,0,1,1).")]
        public RectangleDouble LayoutRect { get; set; } = RectangleDouble.Default;

        #endregion

        #region Equals

        /// </inheritdoc>
        public static bool operator == (VideoPanelSettings left, VideoPanelSettings right)
        {
            // A null left yields true only when right is also null; the object cast avoids
            // recursion into this operator.
            return left?.Equals(right) ?? (object) right == null;
        }

        /// </inheritdoc>
        public static bool operator != (VideoPanelSettings left, VideoPanelSettings right)
        {
            return !(left == right);
        }

        /// </inheritdoc>
        public override bool Equals(object obj)
        {
            return Equals(obj as VideoPanelSettings);
        }

        /// </inheritdoc>
        public bool Equals(VideoPanelSettings other)
        {
            // Casting to object forces reference comparison so the overloaded == is not reentered.
            if ((object) this == other)
            {
                return true;
            }

            //If the other instance is null, then the instances are guaranteed to be different. 
            if ((object) other == null)
            {
                return false;
            }

            // Every settings field takes part; SourceRegion, ProcAmps and LayoutRect go through
            // their own == overloads where defined.
            return SourceRegion == other.SourceRegion && Opacity == other.Opacity && Pivot == other.Pivot && Flip == other.Flip && ScalingType == other.ScalingType && ProcAmps == other.ProcAmps && ZOrder == other.ZOrder && LayoutRect == other.LayoutRect;
        }

        #endregion

        #region Implementation of IDeepCloneable

        /// <inheritdoc/>
        public object DeepClone()
        {
            // SourceRegion, ProcAmps and LayoutRect are cloned so edits to the clone do not reach
            // this instance.
            var clone = new VideoPanelSettings
            {
                SourceRegion = SourceRegion?.DeepClone() as RectangleDouble,
                Opacity = Opacity,
                Pivot = Pivot,
                Flip = Flip,
                ScalingType = ScalingType,
                ProcAmps = ProcAmps.DeepClone() as ProcAmps,
                ZOrder = ZOrder,
                LayoutRect = LayoutRect.DeepClone() as RectangleDouble
            };

            return clone;
        }

        #endregion

        /// </inheritdoc>
        public override int GetHashCode()
        {
            // The fields hashed here are the same eight Equals compares, so equal settings give
            // equal hashes.
            var hcb = new HashCodeBuilder(0);

            hcb.Add(SourceRegion);
            hcb.Add(Opacity);
            hcb.Add(Pivot);
            hcb.Add(Flip);
            hcb.Add(ScalingType);
            hcb.Add(ProcAmps);
            hcb.Add(ZOrder);
            hcb.Add(LayoutRect);

            return hcb;
        }

        #region Overrides of Object

        /// <inheritdoc/>
        public override string ToString()
        {
            // Pivot, Flip, ScalingType and ProcAmps are printed unlabeled, in that order, after
            // the labeled fields.
            return string.Format("SourceRegion:{0}, Opacity:{1}, ZOrder:{2}, LayoutRect:{3}, {4}, {5}, {6}, {7}", SourceRegion, Opacity, ZOrder, LayoutRect, Pivot, Flip, ScalingType, ProcAmps);
        }

        #endregion

    }
}
