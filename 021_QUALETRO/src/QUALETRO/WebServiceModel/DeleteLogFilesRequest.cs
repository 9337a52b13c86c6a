using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request to delete the device log files and log packages.
    /// </summary>
    [Tag("Commands")]
    [Route("/api/command/logs", "DELETE", Summary = "Delete log files and log packages.")]
    public class DeleteLogFilesRequest : IReturn<Result>
    {
        /// <summary>
        /// Which files to delete.
        /// </summary>
        [ApiMember(Name = "Criteria", Description = "Which files to delete.", IsRequired = true)]
        [ApiAllowableValues("Criteria", typeof(LogDeletionCriteria))]
        public LogDeletionCriteria Criteria { get; set; }
    }
}
