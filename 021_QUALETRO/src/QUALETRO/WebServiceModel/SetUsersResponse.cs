using System.Collections.Generic;
using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Response to the <see cref="SetUsersRequest"/> request.
    /// </summary>
    [Api(Description = "Response to the SetUsersRequest request.")]
    public class SetUsersResponse
    {
        /// <summary>
        /// Construct an empty response.
        /// </summary>
        public SetUsersResponse() { Users = new List<User>(); }

        /// <summary>
        /// Result of each change.
        /// </summary>
        [ApiMember(Name = "Result", Description = "Result of each change.", IsRequired = true)]
        public AggregateResult Result { get; set; }

        /// <summary>
        /// List of registered users after the changes.
        /// </summary>
        [ApiMember(Name = "Users", Description = "List of registered users after the changes.", IsRequired = true)]
        public List<User> Users { get; set; }
    }
}
