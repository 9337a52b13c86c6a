using System;
using System.Collections.Generic;
using RenvoNix.Network.PowerStreamWebAPI;
using ServiceStack;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using ServiceStack.Testing;
using QUALETRO.WebServiceHost;
using QUALETRO.WebServiceHost.Utils;

namespace RenvoNix.Utils
{
    public class TestServiceContainer
    {
        public static void Run(List<(object serviceDescriptor, object serviceImplementation)> serviceDescriptors, Action<ServiceStackHost> action)
        {
            // Must run before the host is built and initialized.
            PowerStreamWebAPIHostExtensions.Configure();

            // Initialize this host to add PowerStreamSystem plugin
            using var appHost = new BasicAppHost();
            appHost.Init();

            // Setup user database
            var container = appHost.Container;
            // Each Run gets a fresh in-memory SQLite database, so no users or data persist between
            // runs.
            container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(
                ":memory:", // In Memory Sqlite DB
                SqliteDialect.Provider));

            // The tables must exist before the default administrator can be created.
            UserDatabase.InitDatabase(new List<IPlugin>(), container);
            UserDatabase.CreateDefaultAdminIfNeeded(container);

            // The services are registered after the user database exists, and the action runs
            // while the host is still alive, before it is disposed.
            PowerStreamWebAPIHostExtensions.Populate(container, serviceDescriptors);

            // Run actions admidst our host
            action(appHost);
        }
    }
}
