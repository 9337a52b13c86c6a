using ServiceStack;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Get the roles and permissions of the authenticated user.
    /// </summary>
    [Tag("User management")]
    [Route("/api/user_access", "GET", Summary = "Get the roles and permissions of the authenticated user.")]
    public class UserAccessRequest : IReturn<UserAccessResponse>
    {
    }
}
