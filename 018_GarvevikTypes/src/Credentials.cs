using System;
using Matrox.Utilities;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// Encapsulate credentials
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class Credentials : IDeepCloneable
    {
        #region Constructors
        /// <summary>
        /// Instanciate a new instance of Credentials class.
        /// </summary>
        public Credentials()
        {
            // Both fields start empty, and Equals treats empty the same as null.
            this.UserName = string.Empty;
            this.Password = string.Empty;
        }
        #endregion Constructors

        /// <summary>
        /// The name to use to connect on the network share.
        /// </summary>
        [ProtoMember(1)]
        public string UserName { get; set; }

        /// <summary>
        /// the password to access the network share.
        /// </summary>
        [ProtoMember(2)]
        public string Password { get; set; }

        #region Operator Methods

        /// <summary>
        /// Compare two <see cref="Credentials"/> for equality.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(Credentials left, Credentials right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Compare two <see cref="Credentials"/> for difference.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(Credentials left, Credentials right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determine if the two objects are equals.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as Credentials);
        }
        #endregion Operator Methods

        #region IEquatable<Credentials> Members

        /// <summary>
        /// Determine if the two <see cref="Credentials"/> are equals.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(Credentials other)
        {
            if (ReferenceEquals(other, null))
            { return false; }
            if (ReferenceEquals(this, other))
            { return true; }
            if (this.GetType() != other.GetType())
            { return false; }

            // For each field, null and empty count as the same value. Otherwise the match is
            // ordinal and case-sensitive. Example: null against "" is equal, while "Admin" against
            // "admin" is not.
            bool equals = false;

            // null test
            if (string.IsNullOrEmpty(this.UserName))
            {
                equals = string.IsNullOrEmpty(other.UserName);
            }
            else
            {
                equals = UserName == other.UserName;
            }

            // Password is compared only after the user names have matched. A user name mismatch
            // returns false without looking at it.
            if (equals)
            {
                // null test
                if (string.IsNullOrEmpty(this.Password))
                {
                    equals = string.IsNullOrEmpty(other.Password);
                }
                else
                {
                    equals = Password == other.Password;
                }
            }

            return equals;
        }

        /// <summary>
        /// Return hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                // Null or empty fields are left out of the combine. unchecked lets the 17/23 arithmetic
                // wrap on overflow.
                if (!string.IsNullOrEmpty(UserName))
                {
                    hash = hash * 23 + UserName.GetHashCode();
                }
                if (!string.IsNullOrEmpty(Password))
                {
                    hash = hash * 23 + Password.GetHashCode();
                }
                return hash;
            }
        }
        #endregion IEquatable<Credentials> Members

        /// <summary>
        /// Returns a <see cref="string"/> that contain information about the <see cref="Credentials"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            builder.Append("UserName: ").AppendLine(UserName);
            // The password is never written, so this text can be logged without exposing it. A
            // null UserName leaves only the line break after the label.
            builder.AppendLine("Password: not displayed");

            return builder.ToString();

        }

        #region IDeepCloneable Members
        /// <summary>
        /// Make sure all the nested objects are cloned instead of simply copied.
        /// </summary>
        /// <returns></returns>
        public virtual object DeepClone()
        {
            return this.DeepClone(new Credentials());
        }

        /// <summary>
        /// Make sure all nested objects are 'deep cloned' for a type.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected Credentials DeepClone(Credentials obj)
        {
            if (obj == null)
            { return null; }

            // Strings are immutable, so copying the references gives an independent copy.
            obj.UserName = this.UserName;
            obj.Password = this.Password;

            return obj;
        }
        #endregion IDeepCloneable Members
    }
}
