/*
 * A recorder node in the module graph, with settings typed as RecorderSettings through ModuleBase.
 * It has one input endpoint, In, which only accepts an Encoder. Equality and hashing are left
 * entirely to the base class, so the connected input does not affect them. ToString adds the
 * input's ModuleID, or "None" when nothing is connected.
 */
namespace QUALETRO.Types
{
    using System;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using ServiceStack;
    using ServiceStack.DataAnnotations;

    /// <summary>
    /// File recorder module.
    /// </summary>
    [DataContract]
    public class Recorder : ModuleBase<RecorderSettings>, IInModule
    {
        /// <summary>
        /// The parameterless constructor lets DeepClone build an empty target to fill.
        /// </summary>
        public Recorder()
        {
        }

        /// <summary>
        /// Gets or sets value of input encoder module.
        /// </summary>
        [DataMember]
        public IModule In { get; set; }

        public static bool operator ==(Recorder left, Recorder right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(Recorder left, Recorder right)
        {
            return !(left == right);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj) =>
            this.Equals(obj as Recorder);

        /// <inheritdoc/>
        public override bool Equals(IModule other) => this.Equals(other as Recorder);

        /// <inheritdoc/>
        public bool Equals(Recorder other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // Only base-class state is compared; In plays no part, so recorders fed by different
            // encoders can be equal.
            return base.Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // When In is null, the text reads "Input = None".
            return $"{base.ToString()}, Input = {this.In?.ModuleID.ToString() ?? "None"}";
        }

        /// <inheritdoc/>
        public override object DeepClone()
        {
            // A fresh Recorder is filled through the inherited DeepClone overload that takes a
            // target.
            return DeepClone(new Recorder());
        }

        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            switch (endPoint)
            {
                // The match is on the exact type, so a class derived from Encoder is refused here.
                case ModuleEndpoint.In: return moduleType == typeof(Encoder);

                // Every other endpoint, including any output, refuses all module types.
                default: return false;
            }
        }
    }
}
