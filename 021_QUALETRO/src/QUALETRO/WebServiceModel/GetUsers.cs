using ServiceStack;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Get all registered users.
    /// </summary>
    [Tag("User management")]
    [Route("/api/users", "GET", Summary = "Get all registered users.")]
    public class GetUsers : IReturn<GetUsersResponse>
    {
    }
}
