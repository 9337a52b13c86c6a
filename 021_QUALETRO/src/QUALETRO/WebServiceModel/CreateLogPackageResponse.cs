using System.Collections.Generic;
using ServiceStack;
using QUALETRO.Types;

namespace QUALETRO.WebServiceModel
{
    /// <summary>
    /// Response to the <see cref="CreateLogPackageRequest"/> request.
    /// </summary>
    [Api(Description = "Response to the CreateLogPackageRequest request.")]
    public class CreateLogPackageResponse
    {
        /// <summary>
        /// Construct an empty response.
        /// </summary>
        public CreateLogPackageResponse() { PackagesDetails = new List<PackageDetails>(); }

        /// <summary>
        /// One entry per package created.
        /// </summary>
        [ApiMember(Name = "PackagesDetails", Description = "One entry per package created.", IsRequired = true)]
        public List<PackageDetails> PackagesDetails { get; set; }
    }
}
