using System.Linq;
using System.Security;

namespace Matrox.Utilities
{
    /// <summary>
    /// Provides help methods for secure strings. 
    /// </summary>
    public static class SecureStringHelper
    {
        /// <summary>
        /// Create a SecureString from the specified char array.
        /// </summary>
        /// <param name="value"> The char array to be converted to a SecureString.</param>
        /// <returns>Null if the char array is null; SecureString otherwise.</returns>
        public static SecureString ToSecureString(this char[] value)
        {
            // An empty array gives an empty read-only SecureString, not null.
            if (value == null)
            {
                return null;
            }
            SecureString secureString = new SecureString();
            foreach (char c in value)
            {
                secureString.AppendChar(c);
            }
            // Read-only, so no more characters can be appended. The source array is left as is;
            // clearing it is up to the caller.
            secureString.MakeReadOnly();
            return secureString;
        }
    }
}
