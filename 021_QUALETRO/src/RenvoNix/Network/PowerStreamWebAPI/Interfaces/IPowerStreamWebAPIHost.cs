/*
 * Exposes ServiceStack host configuration: app settings, the HostConfig, the plugin list and
 * pre-request filters.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using ServiceStack;
using ServiceStack.Configuration;
using RenvoNix.Network.PowerStreamWebAPI.Utils;
using ServiceStack.Caching;
namespace RenvoNix.Network.PowerStreamWebAPI.Interfaces
{
    public interface IPowerStreamWebAPIHost
    {
        IAppSettings AppSettings { get; set; }
        HostConfig Config { get; set; }
        List<IPlugin> Plugins { get; set; }
        /// <summary>
        /// Each filter gets the raw request and response and runs before the request is bound to a
        /// service.
        /// </summary>
        List<Action<ServiceStack.Web.IRequest, ServiceStack.Web.IResponse>> PreRequestFilters { get; set; }
        void SetConfig(HostConfig config);
    }
}
