/*
 * Holds the settings of one local video output as a serializable data contract. Equality, hash
 * code, text form and deep copy all follow one rule: the VideoMode inside ForcedVideoOutMode
 * counts only when ModeOperation is UseExplicitVideoParameters, and its PixelFormat counts only
 * when PixelFormatModeOperation is UseExplicitPixelFormat. DeviceLabel returns a label built from
 * OutputIndex whenever no label has been stored. Equality and the hash code leave out the device
 * label. A new field has to be added to Equals, GetHashCode, ToString and DeepClone together to
 * keep them consistent.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using QUALETRO.Types.Utilities;

namespace QUALETRO.Types.Decoder
{
    /*******************************************************************************/
    /// <summary>
    /// Class LocalVideoOutSettings.
    /// Implements the <see cref="IEquatable{T}" />
    /// Implements the <see cref="IDeepCloneable" />
    /// </summary>
    /// <seealso cref="IEquatable{T}" />
    /// <seealso cref="IDeepCloneable" />
    [DataContract]
    [Api(Description = "The settings of the LocalVideoOut Pipeline module.")]
    public class LocalVideoOutSettings : IEquatable<LocalVideoOutSettings>, IDeepCloneable
    {
        /// <summary>
        /// The contract serializes the private backing field, not the property, so the computed
        /// fallback label is never written. With EmitDefaultValue false, a null field is omitted,
        /// and after reading such data the getter still produces the fallback.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false, Name = "DeviceLabel")]
        private string deviceLabel;

        #region Public Properties

        [ApiMember(Name = "DeviceLabel", Description = "The video output label.")]
        public string DeviceLabel 
        {
            get
            {
                // The fallback is one-based. OutputIndex 0 gives "A1" and OutputIndex 2 gives
                // "A3". Setting the label back to null brings the fallback back.
                return deviceLabel ?? $"A{OutputIndex + 1}";
            }
            set
            {
                deviceLabel = value;
            }
        }

        /// <summary>
        /// Besides identifying the output, this value feeds the fallback DeviceLabel, so changing
        /// it also changes any label that was never set explicitly.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "OutputIndex", Description = "The video output index.", IsRequired = true)]
        public int OutputIndex { get; set; }

        /// <summary>
        /// Equals compares this property with the == operator of RectangleDouble, and GetHashCode
        /// adds it as a whole value.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "OrigLayoutRect", Description = "The video output rectangle in the VideoLayout space (in a normalized coordinate space: from 0.0 to 1.0). Default (0,0,1,1).")]
        public RectangleDouble OrigLayoutRect { get; set; }

        [DataMember]
        [ApiMember(Name = "Enable", Description = "Boolean value indicating whether or not the video output is enabled.", IsRequired = true)]
        public bool Enable { get; set; }

        [DataMember]
        [ApiMember(Name = "ModeOperation", Description = "The video mode operation for the video output. Default is to use the attached monitor's preferred mode.")]
        [ApiAllowableValues("ModeOperation", typeof(VideoOutModeOperation))]
        public VideoOutModeOperation ModeOperation { get; set; }

        [DataMember]
        [ApiMember(Name = "PixelFormatModeOperation", Description = "The video mode pixel format operation for the video output. Default is to use automatic mode (pixel format is detected and set based on the composited stream's pixel format).")]
        [ApiAllowableValues("PixelFormatModeOperation", typeof(PixelFormatModeOperation))]
        public PixelFormatModeOperation PixelFormatModeOperation { get; set; }

        /// <summary>
        /// One object carries both a VideoMode and a PixelFormat. Each part is read only when its
        /// matching operation property selects the explicit setting, and otherwise it is ignored by
        /// Equals, GetHashCode, ToString and DeepClone.
        /// </summary>
        [DataMember]
        [ApiMember(Name="ForcedVideoOutMode", Description = "The forced video mode for this video output. Relevant only if the ModeOperation is UseExplicitVideoParameters.")]
        public VideoOutMode ForcedVideoOutMode { get; set; }
        #endregion


        #region Equality

        public static bool operator ==(LocalVideoOutSettings left, LocalVideoOutSettings right)
        {
            // When left is null, left?.Equals yields null, so the result is whether right is also
            // null. The cast to object stops the null test from calling this operator again.
            return left?.Equals(right) ?? (object)right == null;
        }

        public static bool operator !=(LocalVideoOutSettings left, LocalVideoOutSettings right)
        {
            return !(left == right);
        }

        /*******************************************************************************/
        public override bool Equals(object obj)
        {
            // An argument of any other type becomes null through the "as" cast, so the typed
            // Equals returns false.
            return Equals(obj as LocalVideoOutSettings);
        }

        public bool Equals(LocalVideoOutSettings other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if ((object)other == null)
            {
                return false;
            }

            // Requiring the exact runtime type means an instance of a derived class never equals a
            // plain LocalVideoOutSettings, even when all the compared fields match.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // deviceLabel is not part of this comparison, so two outputs that differ only in label
            // compare equal.
            bool ret = (this.OutputIndex == other.OutputIndex && 
                this.OrigLayoutRect == other.OrigLayoutRect && 
                this.Enable == other.Enable && 
                this.ModeOperation == other.ModeOperation && 
                this.PixelFormatModeOperation == other.PixelFormatModeOperation);

            // This branch tests only this instance's ModeOperation, because ret being true already
            // means both sides have the same value. If both ForcedVideoOutMode objects are null,
            // the two null-conditional results are both null and count as equal.
            if(ret && ModeOperation == VideoOutModeOperation.UseExplicitVideoParameters)
            {
                ret = (this.ForcedVideoOutMode?.VideoMode == other.ForcedVideoOutMode?.VideoMode);
            }

            // The pixel format check runs after the video mode check and only while ret is still
            // true, so both explicit parts must match when both operations are explicit.
            if(ret && PixelFormatModeOperation == PixelFormatModeOperation.UseExplicitPixelFormat)
            {
                ret = (this.ForcedVideoOutMode?.PixelFormat == other.ForcedVideoOutMode?.PixelFormat);
            }

            return ret;
        }

        /*******************************************************************************/
        public override int GetHashCode()
        {
            // The hash adds the same fields under the same conditions as Equals, so a VideoMode or
            // PixelFormat that Equals ignores cannot change the hash either.
            HashCodeBuilder hashCodeG = new HashCodeBuilder();
            hashCodeG.Add(this.OutputIndex);
            hashCodeG.Add(this.OrigLayoutRect);
            hashCodeG.Add(this.Enable);
            hashCodeG.Add(this.ModeOperation);
            if (ModeOperation == VideoOutModeOperation.UseExplicitVideoParameters)
            {
                hashCodeG.Add(ForcedVideoOutMode?.VideoMode);
            }

            hashCodeG.Add(this.PixelFormatModeOperation);
            if(PixelFormatModeOperation == PixelFormatModeOperation.UseExplicitPixelFormat)
            {
                hashCodeG.Add(ForcedVideoOutMode?.PixelFormat);
            }

            // Returning the builder relies on its implicit conversion to int.
            return hashCodeG;
        }

        #endregion

        #region Overrides

        /*******************************************************************************/
        public override string ToString()
        {
            // The forced video mode and the pixel format are printed only under their explicit
            // operations, which matches what Equals considers.
            string str = $"OutputIndex = {OutputIndex}, OrigLayoutRect = {OrigLayoutRect}, Enable = {Enable}";
            str += $", VideoOutMode Operation = {ModeOperation}";
            if(ModeOperation == VideoOutModeOperation.UseExplicitVideoParameters)
            {
                str += $", Forced video mode = {ForcedVideoOutMode?.VideoMode}";
            }

            str += $", PixelFormat Mode Operation = {PixelFormatModeOperation}";
            if(PixelFormatModeOperation == PixelFormatModeOperation.UseExplicitPixelFormat)
            {
                str += $", Forced pixel format = {ForcedVideoOutMode?.PixelFormat}";
            }

            return str;
        }

        #endregion
        #region IDeepCloneable
        /*******************************************************************************/
        public virtual object DeepClone()
        {
            // A fresh instance is created here and filled by the protected overload, which can
            // also fill an instance that a derived type passes in.
            return DeepClone(new LocalVideoOutSettings());
        }

        protected LocalVideoOutSettings DeepClone(LocalVideoOutSettings obj)
        {
            if (obj == null)
            {
                return null;
            }

            // The copy must run before the ModeOperation checks below only for ModeOperation
            // itself. The other assignments do not depend on each other.
            obj.OutputIndex = this.OutputIndex;
            // The backing field is copied rather than DeviceLabel, so a null label stays null in
            // the clone and keeps following OutputIndex instead of being fixed to a value such as
            // "A1".
            obj.deviceLabel = this.deviceLabel;
            obj.OrigLayoutRect = this.OrigLayoutRect;
            obj.Enable = this.Enable;
            obj.ModeOperation = this.ModeOperation;
            // When video parameters are not explicit, or there is nothing to copy, the clone keeps
            // the ForcedVideoOutMode it already had, which is null for the instance made by
            // DeepClone().
            if(ModeOperation == VideoOutModeOperation.UseExplicitVideoParameters && this.ForcedVideoOutMode != null)
            {
                // A new VideoOutMode is built that holds only a deep copy of VideoMode. A null
                // VideoMode stays null.
                obj.ForcedVideoOutMode = new VideoOutMode()
                {
                    VideoMode = ForcedVideoOutMode.VideoMode?.DeepClone() as VideoMode
                };
            }

            obj.PixelFormatModeOperation = this.PixelFormatModeOperation;
            if(PixelFormatModeOperation == PixelFormatModeOperation.UseExplicitPixelFormat && this.ForcedVideoOutMode != null)
            {
                // If the video mode branch already created a VideoOutMode, the pixel format goes
                // into that same object. When both operations are explicit, the clone therefore
                // has one ForcedVideoOutMode with both parts set.
                if(obj.ForcedVideoOutMode == null)
                {
                    obj.ForcedVideoOutMode = new VideoOutMode();
                }

                // PixelFormat is assigned directly rather than deep-copied.
                obj.ForcedVideoOutMode.PixelFormat = this.ForcedVideoOutMode.PixelFormat;
            }

            return obj;
        }
        #endregion
    }
}
