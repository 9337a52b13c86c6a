/*
 * Outcome of username and password checks; NoError is 1 and later members count up implicitly, so
 * inserting one shifts all after it (StringIsEmpty is 12).
 */
namespace QUALETRO.WebServiceHost.Utils
{
    public enum CredentialValidity
    {
        Uninitialized = 0,

        NoError = 1,

        UsernameError_DefaultAdmin,
        UsernameError_Length,
        UsernameError_InvalidCharacter,
        UsernameError_InvalidFirstCharacter,
        UsernameError_Punctuation,
        UsernameError_AlreadyExists,

        PasswordError_Accent,
        PasswordError_Length,
        PasswordError_Whitespace,
        PasswordError_SameAsUserName,

        StringIsEmpty
    }
}
