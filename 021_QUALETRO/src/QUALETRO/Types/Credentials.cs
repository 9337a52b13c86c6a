/*
 * Holds a user name and password, treating null and empty strings as the same value. Equals
 * compares the user name first and checks the password only when the user names agree; GetHashCode
 * maps null and empty to 0 so that it stays consistent with Equals. ToString prints only the user
 * name. DeepClone copies both strings into a new instance.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace QUALETRO.Types
{
	[DataContract]
    public class Credentials : IDeepCloneable, IEquatable<Credentials>
    {
        public Credentials()
        {
            UserName = string.Empty;
            Password = string.Empty;
        }

        #region Properties
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }
        #endregion

        #region Static Fields
        /// <summary>
        /// A single shared instance with empty fields. It compares equal to any Credentials whose
        /// two fields are both null or empty.
        /// </summary>
        public static readonly Credentials Empty = new Credentials();
        #endregion

        #region Operators
        /// <summary>
        /// A null left side equals only a null right side. Otherwise Equals decides, and it returns
        /// false for a null argument.
        /// </summary>
        public static bool operator==(Credentials left, Credentials right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator!=(Credentials left, Credentials right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Credentials);
        }

        public bool Equals(Credentials other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // Each field counts as matching when both sides are null or empty, or when both
            // strings are exactly equal (ordinal). For example, UserName null and UserName ""
            // match. The password is compared only after the user names match.
            bool retVal = false;

            if (string.IsNullOrEmpty(UserName))
            {
                retVal = string.IsNullOrEmpty(other.UserName);
            }
            else
            {
                retVal = (UserName == other.UserName);
            }

            if (retVal)
            {
                if (string.IsNullOrEmpty(Password))
                {
                    retVal = string.IsNullOrEmpty(other.Password);
                }
                else
                {
                    retVal = (Password == other.Password);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Null and empty both hash to 0, as Equals treats them alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = string.IsNullOrEmpty(UserName) ? 0 : UserName.GetHashCode();
            hash = (hash << 2) | (hash >> 30);
            hash += string.IsNullOrEmpty(Password) ? 0 : Password.GetHashCode();
            return hash;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The password value is never written out; only a fixed placeholder line appears in its
        /// place.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("UserName: ").AppendLine(UserName);
            builder.AppendLine("Password: not displayed");

            return builder.ToString();
        }
        #endregion

        #region IDeepCloneable Interface
        public virtual object DeepClone()
        {
            return DeepClone(new Credentials());
        }

        /// <summary>
        /// A null target yields null. Both strings are immutable, so copying the references gives
        /// an independent copy.
        /// </summary>
        protected Credentials DeepClone(Credentials obj)
        {
            if (obj is null)
            {
                return null;
            }

            obj.UserName = UserName;
            obj.Password = Password;

            return obj;
        }
        #endregion
    }
}
