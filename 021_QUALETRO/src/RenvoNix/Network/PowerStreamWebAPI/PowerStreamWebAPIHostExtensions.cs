using System.Collections.Generic;
using Funq;
using ServiceStack;
using QUALETRO.WebServiceHost.Utils;
using RenvoNix.Network.PowerStreamWebAPI.Interfaces;

namespace RenvoNix.Network.PowerStreamWebAPI
{
    public static partial class PowerStreamWebAPIHostExtensions
    {
        /// <summary>
        /// Configures a web API host (the program's or a test's): JSON type names, host settings
        /// ("DebugMode" from the app settings), the user database with its login, the origin filter,
        /// then the device services.
        /// </summary>
        public static void Configure(IPowerStreamWebAPIHost host, Container container)
        {
            Configure();

            host.SetConfig(new HostConfig
            {
                DebugMode = host.AppSettings.Get("DebugMode", false)
            });

            UserDatabase.InitDatabase(host.Plugins, container);
            UserDatabase.CreateDefaultAdminIfNeeded(container);

            host.PreRequestFilters.Add(AllowOriginFilter);

            container.Populate(ServiceDescriptors);
        }
    }
}
