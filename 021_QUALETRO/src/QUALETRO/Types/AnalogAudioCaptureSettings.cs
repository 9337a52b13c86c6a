using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    /// AnalogAudioCaptureSettings.
    /// </summary>
	[DataContract]
    public class AnalogAudioCaptureSettings : IEquatable<AnalogAudioCaptureSettings>, IDeepCloneable
    {
        
        /// <summary>
        /// Creates an instance of the AnalogAudioCaptureSettings.
        /// </summary>
        public AnalogAudioCaptureSettings() : base()
        {
            // New settings start with UserAction.Stop, so an unconfigured capture is stopped.
            UserAction = UserAction.Stop;
        }

        #region Operators

        #region Equality

        public static bool operator ==(AnalogAudioCaptureSettings left, AnalogAudioCaptureSettings right)
        {
            // Check for ReferenceEquals first to catch the case where both references are null.
            if (object.ReferenceEquals(left, right))
                return true;
            // Check for null before invoking the Equals method.
            if ((object)left == null || (object)right == null)
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(AnalogAudioCaptureSettings left, AnalogAudioCaptureSettings right)
        {
            return !(left == right);
        }
        #endregion
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the user action.
        /// </summary>
        /// <value>The user action.</value>
		[DataMember]
        public UserAction UserAction{ get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="QUALETRO.Types.AnalogAudioCaptureSettings"/>.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with the current <see cref="QUALETRO.Types.AnalogAudioCaptureSettings"/>.</param>
        /// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current
        /// <see cref="QUALETRO.Types.AnalogAudioCaptureSettings"/>; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as AnalogAudioCaptureSettings);
        }

        public bool Equals(AnalogAudioCaptureSettings other)
        {
            if ((object)other == null) return false;
            if ((object)this == (object)other) return true;

            // Comparing exact runtime types keeps a derived settings object from ever equalling a
            // base one, which keeps equality symmetric.
            if ((object)this.GetType() != (object)other.GetType()) return false;

            // UserAction is the only field compared, and it is also the only field hashed, which
            // keeps Equals and GetHashCode consistent.
            return this.UserAction == other.UserAction;
        }

        /// <summary>
        /// Serves as a hash function for a <see cref="QUALETRO.Types.AnalogAudioCaptureSettings"/> object.
        /// </summary>
        /// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
        public override int GetHashCode()
        {
            return UserAction.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="QUALETRO.Types.AnalogAudioCaptureSettings"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="QUALETRO.Types.AnalogAudioCaptureSettings"/>.</returns>
        public override string ToString()
        {
            return "User action = {0}".FormatStringFor(UserAction);
        }

        /// <summary>
        /// Deeps the clone.
        /// </summary>
        /// <returns>The clone.</returns>
        public virtual object DeepClone()
        {
            return DeepClone(new AnalogAudioCaptureSettings());
        }
        #endregion

        /// <summary>
        /// Deeps the clone.
        /// </summary>
        /// <returns>The clone.</returns>
        /// <param name="obj">Object.</param>
        protected AnalogAudioCaptureSettings DeepClone(AnalogAudioCaptureSettings obj)
        {
            if (obj == null)
                return null;

            // Only UserAction is copied; a subclass that adds state must copy it itself.
            obj.UserAction = this.UserAction;

            return obj;
        }
    }
}
