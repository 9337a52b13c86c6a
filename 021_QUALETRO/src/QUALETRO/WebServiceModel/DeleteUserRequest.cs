using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
	/// <summary>
	/// Request to delete an existing user.
	/// </summary>
	[Route("/api/users/{Username}", "DELETE")]
	public class DeleteUserRequest : IReturn<AggregateResult>
	{
		/// <summary>
		/// Username to delete.
		/// </summary>
		public string Username { get; set; }
	}	
}
