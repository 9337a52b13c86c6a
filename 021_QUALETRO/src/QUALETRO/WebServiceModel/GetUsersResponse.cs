using System.Collections.Generic;
using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Response to the <see cref="GetUsers"/> request.
    /// </summary>
    [Api(Description = "Response to the GetUsers request.")]
    public class GetUsersResponse
    {
        /// <summary>
        /// Construct an enumerable response.
        /// </summary>
        public GetUsersResponse() { Users = new List<User>(); }

        /// <summary>
        /// List of registered users.
        /// </summary>
        [ApiMember(Name = "Users", Description = "List of registered users.", IsRequired = true)]
        public List<User> Users { get; set; }
    }
}
