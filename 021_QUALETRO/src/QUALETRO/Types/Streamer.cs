using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    #region Streamer Module
    /// <summary>
    /// Streamer module
    /// </summary>
    [DataContract]
    public class Streamer<TProtocolSettings>
        : ModuleBase<TProtocolSettings>, IInModule, IEquatable<Streamer<TProtocolSettings>>
            where TProtocolSettings : StreamingProtocolSettingsBase, new()
    {
        /// <summary>
        /// Default constructor
        /// </summary>

        public Streamer() : base() { }

        /// <summary>
        /// Input IModule member
        /// </summary>
        [DataMember]
        public IModule In { get; set; }

        /// <summary>
        /// Equality comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(Streamer<TProtocolSettings> left, Streamer<TProtocolSettings> right)
        {
            // Reference check first, so two nulls compare equal without calling Equals on null.
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            else if (left is null || right is null)
            {
                return false;
            }
            else
            {
                return left.Equals(right);
            }
        }

        /// <summary>
        /// Non-Equality comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(Streamer<TProtocolSettings> left, Streamer<TProtocolSettings> right)
            => !(left == right);

        /// <summary>
        /// Override Equals, for assistance with the IEquatable<Streamer<TProtocolSettings>> interface
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) => Equals(obj as Streamer<TProtocolSettings>);

        /// <summary>
        /// IEquatable<IModule> interface implementation
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool Equals(IModule other)
        {
            // Reached through the IModule overload, so a Streamer over one settings type never
            // equals a Streamer over another.
            if (other is null)
            {
                return false;
            }
            else if (ReferenceEquals(this, other))
            {
                return true;
            }
            else if (this.GetType() != other.GetType())
            {
                return false;
            }
            else
            {
                // The type check above guarantees the cast succeeds.
                return Equals(other as Streamer<TProtocolSettings>);
            }
        }

        /// <summary>
        /// IEquatable<Streamer<TProtocolSettings>> interface implementation
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(Streamer<TProtocolSettings> other)
        {
            // Check for null
            if (other is null)
            {
                return false;
            }
            // Check for same reference
            else if (ReferenceEquals(this, other))
            {
                return true;
            }
            else if (this.GetType() != other.GetType())
            {
                return false;
            }
            else
            {
                // Equality is left entirely to the base module. In is not compared, so two
                // streamers with different inputs but the same base state are equal.
                return base.Equals(other as ModuleBase<TProtocolSettings>);
            }
        }

        /// <summary>
        /// Override GetHashCode
        /// Pairs with the overloaded Equals operator for IEquatable<Streamer<TProtocolSettings>>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Matches the equality above: In is left out here as well.
            int hashCode = base.GetHashCode();

            return hashCode;
        }

        /// <summary>
        /// Override ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows only the input's ModuleID, or "None" when no input is connected.
            return base.ToString() +
                string.Format(System.Globalization.CultureInfo.InvariantCulture, ", Input = {0}",
                    In?.ModuleID.ToString() ?? "None");
        }

        /// <summary>
        /// Deep Cloning
        /// </summary>
        /// <returns></returns>
        public override object DeepClone() => DeepClone(new Streamer<TProtocolSettings>());

        /// <summary>
        /// The streamer's input accepts only an encoder; it has no output connections.
        /// </summary>
        /// <param name="endPoint"></param>
        /// <param name="moduleType"></param>
        /// <returns></returns>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            // The only legal connection is an Encoder on the In side. The check compares exact
            // types, so a subclass of Encoder is refused.
            switch(endPoint)
            {
                case ModuleEndpoint.In:
                    return moduleType == typeof(Encoder);

                case ModuleEndpoint.Out:
                default:
                    return false;
            }
        }
        #endregion
    }
}
