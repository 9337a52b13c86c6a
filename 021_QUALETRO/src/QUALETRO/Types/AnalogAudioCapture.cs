using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    /// AnalogAudioCapture
    /// </summary>
	[DataContract]
    public class AnalogAudioCapture : ModuleBase<AnalogAudioCaptureSettings>, IOutModules, IModule, IEquatable<AnalogAudioCapture>
    {

        /// <summary>
        /// Creates an instance of the module.
        /// </summary>
        public AnalogAudioCapture() : base()
        {
            // Outs starts as an empty list, so ToString and the clone see a count of 0 rather than
            // null.
            Outs = new List<IModule>();
        }


        /// <summary>
        /// Index of the device's corresponding port.
        /// </summary>
        /// <value>The port index.</value>
        [DataMember]
        public int PortIndex { get; set; }


        /// <summary>
        /// The connected outputs.
        /// </summary>
        /// <value>The outputs.</value>
        [DataMember]
        public List<IModule> Outs { get; set; }

        #region Operators
        #region Equality
        public static bool operator ==(AnalogAudioCapture left, AnalogAudioCapture right)
        {
            // Check for ReferenceEquals first to catch the case where both references are null.
            if (object.ReferenceEquals(left, right))
                return true;
            // Check for null before invoking the Equals method.
            if ((object)left == null || (object)right == null)
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(AnalogAudioCapture left, AnalogAudioCapture right)
        {
            return !(left == right);
        }
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="QUALETRO.Types.IModule"/>.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with the current <see cref="QUALETRO.Types.IModule"/>.</param>
        /// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current
        /// <see cref="QUALETRO.Types.IModule"/>; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as AnalogAudioCapture);
        }

        public override bool Equals(IModule other)
        {
            // The IModule overload refuses a null argument and any other runtime type before it
            // goes on to the typed comparison.
            if (object.ReferenceEquals(other, null)) return false;
            if (object.ReferenceEquals(this, other)) return true;

            if (this.GetType() != other.GetType()) return false;

            return this.Equals(other as AnalogAudioCapture);
        }

        public bool Equals(AnalogAudioCapture other)
        {
            if (object.ReferenceEquals(other, null)) return false;
            if (object.ReferenceEquals(this, other)) return true;

            if (this.GetType() != other.GetType()) return false;

            // Equality is the base module comparison together with PortIndex; Outs is not
            // compared, so two captures with different connections can still be equal.
            return base.Equals(other) 
                && PortIndex == other.PortIndex;
        }

        /// <summary>
        /// Serves as a hash function for a <see cref="QUALETRO.Types.IModule"/> object.
        /// </summary>
        /// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
        public override int GetHashCode()
        {
            // Only PortIndex is hashed, which is consistent with Equals because equal instances
            // always have the same PortIndex.
            return PortIndex.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="QUALETRO.Types.IModule"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="QUALETRO.Types.IModule"/>.</returns>
        public override string ToString()
        {
            return base.ToString() +
                ", Port index = {0}".FormatStringFor(PortIndex) +
                ", {0} Outputs: {1}".FormatStringFor(Outs?.Count, FormatIDsFromModuleCollection(Outs));
        }

        /// <summary>
        /// Deeps the clone.
        /// </summary>
        /// <returns>The clone.</returns>
        public override object DeepClone()
        {
            // Creating the clone here lets the protected overload fill a fresh instance through
            // the base copy as well as the PortIndex copy.
            return DeepClone(new AnalogAudioCapture());
        }

        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            switch (endPoint)
            {
                case ModuleEndpoint.Out:
                    {
                        // Only AudioProcessorSource and AnalogAudioOutput may be connected to the
                        // Out endpoint; any other endpoint refuses every module type.
                        return (moduleType == typeof(AudioProcessorSource) 
                            || moduleType == typeof(AnalogAudioOutput))
                            ? true
                            : false;
                    }
                default:
                    return false;
            }
        }
        #endregion

        /// <summary>
        /// Deeps the clone.
        /// </summary>
        /// <returns>The clone.</returns>
        /// <param name="obj">Object.</param>
        protected AnalogAudioCapture DeepClone(AnalogAudioCapture obj)
        {
            if (obj == null)
                return null;

            base.DeepClone(obj);
            // Derived types that add fields have to copy them as well, because only PortIndex is
            // copied here.
            obj.PortIndex = this.PortIndex;

            return obj;
        }

    }
}
