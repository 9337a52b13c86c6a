/*
 * Carries a user's details with a password and a flag saying whether that password must replace
 * the existing one, as an API data contract.
 */
namespace QUALETRO.Types
{
    using ServiceStack;

    using System.Runtime.Serialization;

    [DataContract]
    [Api("User Credentials changes information.")]
    public class UserEdition
    {
        /// <summary>
        /// Starts with an empty User, so User, its Name and its Permissions are non-null from the
        /// start.
        /// </summary>
        public UserEdition()
        {
            User = new User();
        }

        [DataMember]
        [ApiMember(Name = "User", Description = "User credentials.", IsRequired = true)]
        public User User { get; set; }

        [DataMember]
        [ApiMember(Name = "Password", Description = "User password.")]
        public string Password { get; set; }

        [DataMember]
        [ApiMember(Name = "OverwritePassword", Description = "Boolean value indicating whether or not the password must be replaced.")]
        public bool OverwritePassword { get; set; }
    }
}
