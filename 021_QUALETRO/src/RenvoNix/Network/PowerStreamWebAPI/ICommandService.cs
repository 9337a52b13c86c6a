/*
 * Command endpoints for reboot, log file deletion, log package creation and debug control; each
 * request DTO type selects which overload runs.
 */
using RenvoNix.Utils;
using QUALETRO.WebServiceModel;
using log4net;
using QUALETRO.Types;
using ServiceStack;
using log4net.Appender;
using System.Security.Cryptography.X509Certificates;

namespace RenvoNix.Network.PowerStreamWebAPI
{
    public interface ICommandService
    {
        Result Post(RebootRequest request); 
        Result Delete(DeleteLogFilesRequest request);
        /// <summary>
        /// Post is overloaded three ways, and only the argument's request type tells them apart.
        /// </summary>
        CreateLogPackageResponse Post(CreateLogPackageRequest request);
        ConfigureDebugControlResponse Post(ConfigureDebugControlRequest request);
    }
}
