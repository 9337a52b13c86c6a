using System;
using System.Collections.Generic;
using System.Linq;

namespace QUALETRO.WebServiceHost.Utils
{
    /// <summary>
    /// The rules of user names and passwords, each broken rule named by a CredentialValidity.
    /// The rules are checked in the order of CredentialValidity, an empty string first.
    /// </summary>
    public static class Sv2CredentialValidation
    {
        public const int UserNameMaxLength = 32;
        public const int PasswordMinLength = 8;
        public const int PasswordMaxLength = 64;

        /// <summary>
        /// Besides ASCII letters and digits, the only characters a user name may have.
        /// </summary>
        private const string UserNameAllowedPunctuation = "_-.";

        /// <summary>
        /// A user name starts with an ASCII letter, has at most UserNameMaxLength ASCII letters, digits
        /// and '_', '-', '.', is not the default admin's and is not one of the existing names (case
        /// ignored).
        /// </summary>
        public static CredentialValidity ValidateUserName(string userName, IEnumerable<string> existingUserNames)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return CredentialValidity.StringIsEmpty;
            }

            if (string.Equals(userName, UserDatabase.DefaultAdminUserName, StringComparison.OrdinalIgnoreCase))
            {
                return CredentialValidity.UsernameError_DefaultAdmin;
            }

            if (userName.Length > UserNameMaxLength)
            {
                return CredentialValidity.UsernameError_Length;
            }

            if (userName.Any(c => !IsAsciiLetterOrDigit(c) && (c > 127 || !(char.IsPunctuation(c) || char.IsSymbol(c)))))
            {
                return CredentialValidity.UsernameError_InvalidCharacter;
            }

            if (!IsAsciiLetter(userName[0]))
            {
                return CredentialValidity.UsernameError_InvalidFirstCharacter;
            }

            if (userName.Any(c => !IsAsciiLetterOrDigit(c) && UserNameAllowedPunctuation.IndexOf(c) < 0))
            {
                return CredentialValidity.UsernameError_Punctuation;
            }

            if (existingUserNames != null && existingUserNames.Any(n => string.Equals(n, userName, StringComparison.OrdinalIgnoreCase)))
            {
                return CredentialValidity.UsernameError_AlreadyExists;
            }

            return CredentialValidity.NoError;
        }

        /// <summary>
        /// A password has PasswordMinLength to PasswordMaxLength ASCII characters, no white space, and
        /// is not the user name (case ignored).
        /// </summary>
        public static CredentialValidity ValidatePassword(string userName, string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return CredentialValidity.StringIsEmpty;
            }

            if (password.Any(c => c > 127))
            {
                return CredentialValidity.PasswordError_Accent;
            }

            if (password.Length < PasswordMinLength || password.Length > PasswordMaxLength)
            {
                return CredentialValidity.PasswordError_Length;
            }

            if (password.Any(char.IsWhiteSpace))
            {
                return CredentialValidity.PasswordError_Whitespace;
            }

            if (string.Equals(password, userName, StringComparison.OrdinalIgnoreCase))
            {
                return CredentialValidity.PasswordError_SameAsUserName;
            }

            return CredentialValidity.NoError;
        }

        private static bool IsAsciiLetter(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
        }

        private static bool IsAsciiLetterOrDigit(char c)
        {
            return IsAsciiLetter(c) || (c >= '0' && c <= '9');
        }
    }
}
