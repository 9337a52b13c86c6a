using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Request to build packages of the device logs and/or audit logs.
    /// </summary>
    [Tag("Commands")]
    [Route("/api/command/logs/package", "POST", Summary = "Create log packages.")]
    public class CreateLogPackageRequest : IReturn<CreateLogPackageResponse>
    {
        /// <summary>
        /// Which logs to package: Log, Audit or both.
        /// </summary>
        [ApiMember(Name = "PackageType", Description = "Which logs to package: Log, Audit or both.", IsRequired = true)]
        [ApiAllowableValues("PackageType", typeof(LogFileType))]
        public LogFileType PackageType { get; set; }

        /// <summary>
        /// Password protecting the audit package.
        /// </summary>
        [ApiMember(Name = "PackagePassword", Description = "Password protecting the audit package.")]
        public string PackagePassword { get; set; }
    }
}
