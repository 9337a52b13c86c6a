using System;
using System.Collections.Generic;
using System.Linq;
using Funq;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Configuration;
using ServiceStack.Data;
using ServiceStack.OrmLite;

namespace QUALETRO.WebServiceHost.Utils
{
    /// <summary>
    /// The user store of the web service hosts: the users with their roles and permissions in SQLite,
    /// the login through the credentials and basic providers, and the default admin, whose only role
    /// is to create the first actual admin.
    /// </summary>
    public static class UserDatabase
    {
        /// <summary>
        /// The database file, used unless a connection factory is already registered.
        /// </summary>
        public const string DatabasePath = "/rw/config/Users.sqlite";

        public const string DefaultAdminUserName = "defaultAdmin";

        public const string DefaultAdminRole = "DefaultAdmin";

        /// <summary>
        /// The environment variable that gives the default admin's password when it is created.
        /// </summary>
        public const string DefaultAdminPasswordVariable = "QUALETRO_DEFAULT_ADMIN_PASSWORD";

        public static void InitDatabase(List<IPlugin> plugins, Container container)
        {
            if (!container.Exists<IDbConnectionFactory>())
            {
                container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(DatabasePath, SqliteDialect.Provider));
            }

            var userAuthRepository = new OrmLiteAuthRepository(container.Resolve<IDbConnectionFactory>());
            userAuthRepository.InitSchema();
            container.Register<IUserAuthRepository>(userAuthRepository);

            plugins.Add(new AuthFeature(() => new AuthUserSession(), new IAuthProvider[] { new CredentialsAuthProvider(), new BasicAuthProvider() }));
        }

        /// <summary>
        /// Creates the default admin when there is no admin, neither an actual one nor the default one.
        /// </summary>
        public static void CreateDefaultAdminIfNeeded(Container container)
        {
            using (var db = container.Resolve<IDbConnectionFactory>().OpenDbConnection())
            {
                if (db.Select<UserAuth>().Any(u => u.Roles.Contains(RoleNames.Admin) || u.Roles.Contains(DefaultAdminRole)))
                {
                    return;
                }
            }

            var password = Environment.GetEnvironmentVariable(DefaultAdminPasswordVariable);
            if (string.IsNullOrEmpty(password))
            {
                throw new InvalidOperationException($"There is no admin user and {DefaultAdminPasswordVariable} does not give the password of the default admin.");
            }

            var defaultAdmin = new UserAuth
            {
                UserName = DefaultAdminUserName,
                Roles = new List<string> { DefaultAdminRole }
            };
            container.Resolve<IUserAuthRepository>().CreateUserAuth(defaultAdmin, password);
        }
    }
}
