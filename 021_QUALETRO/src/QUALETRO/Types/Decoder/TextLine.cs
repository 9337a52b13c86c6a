/*
 * Describes a text-line source module that feeds one VideoPanel through its Out link; the text
 * itself is in TextLineSettings. Equality and hashing come from the base module only, so Out is
 * not part of either, and cloning goes through the inherited DeepClone overload.
 */
namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using ServiceStack;

    /// <summary>
    /// Defines the <see cref="TextLine" />.
    /// </summary>
    [DataContract]
    [Api(Description = "The Textline Pipeline module.")]
    public class TextLine : ModuleBase<TextLineSettings>, IVideoSource, IOutModule, IModule, IDeepCloneable, IEquatable<IModule>, IEquatable<TextLine>
    {
        [DataMember]
        [ApiMember(Name = "Out", Description = "The module connected at the output of this module. The TextLine.Out can only be a VideoPanel module.")]
        public IModule Out { get; set; }

        /// <summary>
        /// With a null left side the result is whether right is also null; otherwise Equals
        /// decides.
        /// </summary>
        public static bool operator ==(TextLine left, TextLine right)
        {
            return left?.Equals(right) ?? right is null;
        }

        public static bool operator !=(TextLine left, TextLine right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TextLine);
        }

        /// <summary>
        /// Any IModule that is not a TextLine becomes null through the cast and so compares false.
        /// </summary>
        public override bool Equals(IModule other)
        {
            return Equals(other as TextLine);
        }

        /// <summary>
        /// There is no exact-type check here, so whether a subclass can compare equal depends on
        /// base.Equals.
        /// </summary>
        public bool Equals(TextLine other)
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

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(
                CultureInfo.InvariantCulture,
                ", Output : {0}",
                Out?.ModuleID.ToString() ?? "None");
        }

        public override object DeepClone()
        {
            return DeepClone(new TextLine());
        }

        /// <summary>
        /// Only the Out endpoint accepts a link, and only when the type is exactly VideoPanel.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            return endPoint == ModuleEndpoint.Out && moduleType == typeof(VideoPanel);
        }
    }
}
