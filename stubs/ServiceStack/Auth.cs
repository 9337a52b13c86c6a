// Stands in for the ServiceStack framework (not served): the Auth subset the device code calls.
// AuthFeature serves /auth/{provider} (credentials, basic, logout); a login fills the user session
// from the UserAuth row (roles, permissions) and keeps it in the ICacheClient under the "ss-id"
// cookie; [Authenticate], [RequiredRole] and [RequiredPermission] guard services (the Admin role
// passes every role and permission check). OrmLiteAuthRepository keeps UserAuth rows; passwords
// are stored only as a salted PBKDF2 hash.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using ServiceStack.Auth;
using ServiceStack.Caching;
using ServiceStack.Configuration;
using ServiceStack.Data;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>The login request.</summary>
    public class Authenticate : IReturn<AuthenticateResponse>
    {
        public string provider { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool? RememberMe { get; set; }
    }

    public class AuthenticateResponse
    {
        public string UserId { get; set; }

        public string SessionId { get; set; }

        public string UserName { get; set; }

        public string DisplayName { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>The session of a user.</summary>
    public class AuthUserSession : IAuthSession, ServiceStack.ServiceInterface.Auth.IAuthSession
    {
        public AuthUserSession()
        {
            Roles = new List<string>();
            Permissions = new List<string>();
        }

        public string Id { get; set; }

        public string UserAuthId { get; set; }

        public string UserAuthName { get; set; }

        public string UserName { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public List<string> Roles { get; set; }

        public List<string> Permissions { get; set; }

        public bool IsAuthenticated { get; set; }

        public virtual bool HasRole(string role)
        {
            return Roles != null && Roles.Contains(role);
        }

        public virtual bool HasPermission(string permission)
        {
            return Permissions != null && Permissions.Contains(permission);
        }
    }

    /// <summary>Login and user sessions, with the given providers.</summary>
    public class AuthFeature : IPlugin
    {
        public AuthFeature(Func<IAuthSession> sessionFactory, IAuthProvider[] authProviders, string htmlRedirect = null)
        {
            SessionFactory = sessionFactory;
            AuthProviders = authProviders;
            HtmlRedirect = htmlRedirect;
        }

        public Func<IAuthSession> SessionFactory { get; }

        public IAuthProvider[] AuthProviders { get; }

        public string HtmlRedirect { get; }

        public void Register(ServiceStackHost appHost)
        {
            appHost.RegisterService(typeof(AuthenticateService), "/auth", "/auth/{provider}");
        }
    }

    /// <summary>The user session of a request, by the "ss-id" cookie.</summary>
    public static class SessionExtensions
    {
        public const string SessionIdCookie = "ss-id";
        private const string SessionIdItem = "__session-id";

        public static string GetSessionKey(string sessionId)
        {
            return "urn:iauthsession:" + sessionId;
        }

        public static string GetSessionId(this IRequest request)
        {
            object id;
            if (request.Items.TryGetValue(SessionIdItem, out id))
            {
                return (string)id;
            }
            string cookie;
            return request.Cookies.TryGetValue(SessionIdCookie, out cookie) ? cookie : null;
        }

        /// <summary>The session of the request: the saved one, else a new unauthenticated one.</summary>
        public static IAuthSession GetSession(this IRequest request)
        {
            var sessionId = request.GetSessionId();
            var session = sessionId == null ? null : request.TryResolve<ICacheClient>()?.Get<IAuthSession>(GetSessionKey(sessionId));
            if (session == null)
            {
                var authFeature = request.GetAppHost()?.GetPlugin<AuthFeature>();
                session = authFeature?.SessionFactory?.Invoke() ?? new AuthUserSession();
                session.Id = sessionId;
            }
            return session;
        }

        /// <summary>Saves the session under a new id, given to the client as the "ss-id" cookie.</summary>
        public static void SaveSession(this IRequest request, IAuthSession session)
        {
            var bytes = new byte[24];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            session.Id = Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');
            request.Items[SessionIdItem] = session.Id;
            request.Response.SetCookie(SessionIdCookie, session.Id, true);
            request.TryResolve<ICacheClient>().Set(GetSessionKey(session.Id), session);
        }

        public static void RemoveSession(this IRequest request)
        {
            var sessionId = request.GetSessionId();
            if (sessionId != null)
            {
                request.TryResolve<ICacheClient>()?.Remove(GetSessionKey(sessionId));
            }
        }
    }

    /// <summary>Refuses a request without an authenticated session (401).</summary>
    public class AuthenticateAttribute : RequestFilterAttribute
    {
        public AuthenticateAttribute()
        {
            Priority = -100;
        }

        public override void Execute(IRequest req, IResponse res, object requestDto)
        {
            AssertAuthenticated(req, res);
        }

        internal static IAuthSession AssertAuthenticated(IRequest req, IResponse res)
        {
            var session = req.GetSession();
            var authFeature = req.GetAppHost()?.GetPlugin<AuthFeature>();
            if (!session.IsAuthenticated && authFeature != null)
            {
                foreach (var provider in authFeature.AuthProviders.OfType<IAuthWithRequest>())
                {
                    provider.PreAuthenticate(req, res);
                }
                session = req.GetSession();
            }
            if (!session.IsAuthenticated)
            {
                var provider = authFeature?.AuthProviders.FirstOrDefault();
                if (provider != null)
                {
                    res.AddHeader(HttpHeaders.WwwAuthenticate, provider.Provider + " realm=\"/auth/" + provider.Provider + "\"");
                }
                throw HttpError.Unauthorized("Not Authenticated");
            }
            return session;
        }
    }

    /// <summary>Refuses a user without all the roles (403).</summary>
    public class RequiredRoleAttribute : RequestFilterAttribute
    {
        public RequiredRoleAttribute(params string[] roles)
        {
            RequiredRoles = roles.ToList();
            Priority = -99;
        }

        public List<string> RequiredRoles { get; }

        public override void Execute(IRequest req, IResponse res, object requestDto)
        {
            var session = AuthenticateAttribute.AssertAuthenticated(req, res);
            if (!session.HasRole(RoleNames.Admin) && !RequiredRoles.All(session.HasRole))
            {
                throw HttpError.Forbidden("Invalid Role");
            }
        }
    }

    /// <summary>Refuses a user without all the permissions (403).</summary>
    public class RequiredPermissionAttribute : RequestFilterAttribute
    {
        public RequiredPermissionAttribute(params string[] permissions)
        {
            RequiredPermissions = permissions.ToList();
            Priority = -98;
        }

        public List<string> RequiredPermissions { get; }

        public override void Execute(IRequest req, IResponse res, object requestDto)
        {
            var session = AuthenticateAttribute.AssertAuthenticated(req, res);
            if (!session.HasRole(RoleNames.Admin) && !RequiredPermissions.All(session.HasPermission))
            {
                throw HttpError.Forbidden("Invalid Permission");
            }
        }
    }
}

namespace ServiceStack.Configuration
{
    public static class RoleNames
    {
        public const string Admin = "Admin";
    }
}

namespace ServiceStack.Auth
{
    /// <summary>A user session.</summary>
    public interface IAuthSession
    {
        string Id { get; set; }

        string UserAuthId { get; set; }

        string UserAuthName { get; set; }

        string UserName { get; set; }

        string DisplayName { get; set; }

        string Email { get; set; }

        List<string> Roles { get; set; }

        List<string> Permissions { get; set; }

        bool IsAuthenticated { get; set; }

        bool HasRole(string role);

        bool HasPermission(string permission);
    }

    /// <summary>A way to log in, served at /auth/{Provider}.</summary>
    public interface IAuthProvider
    {
        string Provider { get; }

        object Authenticate(Service authService, IAuthSession session, Authenticate request);
    }

    /// <summary>A provider that can log in from the request itself, before a guarded service runs.</summary>
    public interface IAuthWithRequest
    {
        void PreAuthenticate(IRequest req, IResponse res);
    }

    /// <summary>Login with a user name and a password checked against the IUserAuthRepository.</summary>
    public class CredentialsAuthProvider : IAuthProvider
    {
        public const string Name = "credentials";

        public virtual string Provider
        {
            get { return Name; }
        }

        public virtual object Authenticate(Service authService, IAuthSession session, Authenticate request)
        {
            return Login(authService.Request, request.UserName, request.Password);
        }

        /// <summary>Fills and saves a new session of the user, or refuses the credentials (401).</summary>
        protected AuthenticateResponse Login(IRequest req, string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                throw new ArgumentException("UserName and Password are required");
            }

            UserAuth userAuth;
            if (!req.TryResolve<IUserAuthRepository>().TryAuthenticate(userName, password, out userAuth))
            {
                throw HttpError.Unauthorized("Invalid UserName or Password");
            }

            var session = req.GetAppHost()?.GetPlugin<AuthFeature>()?.SessionFactory?.Invoke() ?? new AuthUserSession();
            session.UserAuthId = userAuth.Id.ToString();
            session.UserAuthName = userAuth.UserName;
            session.UserName = userAuth.UserName;
            session.DisplayName = userAuth.DisplayName ?? userAuth.UserName;
            session.Email = userAuth.Email;
            session.Roles = new List<string>(userAuth.Roles);
            session.Permissions = new List<string>(userAuth.Permissions);
            session.IsAuthenticated = true;
            req.SaveSession(session);

            return new AuthenticateResponse
            {
                UserId = session.UserAuthId,
                SessionId = session.Id,
                UserName = session.UserName,
                DisplayName = session.DisplayName,
            };
        }
    }

    /// <summary>Login with the "Authorization: Basic" header, at /auth/basic or on any guarded request.</summary>
    public class BasicAuthProvider : CredentialsAuthProvider, IAuthWithRequest
    {
        public new const string Name = "basic";

        public override string Provider
        {
            get { return Name; }
        }

        public override object Authenticate(Service authService, IAuthSession session, Authenticate request)
        {
            var credentials = GetBasicCredentials(authService.Request);
            if (credentials == null)
            {
                throw HttpError.Unauthorized("Basic authorization header is missing");
            }
            return Login(authService.Request, credentials[0], credentials[1]);
        }

        public void PreAuthenticate(IRequest req, IResponse res)
        {
            var credentials = GetBasicCredentials(req);
            if (credentials != null)
            {
                Login(req, credentials[0], credentials[1]);
            }
        }

        private static string[] GetBasicCredentials(IRequest req)
        {
            var header = req.Headers[HttpHeaders.Authorization];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            var text = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            var separator = text.IndexOf(':');
            return separator < 0 ? null : new[] { text.Substring(0, separator), text.Substring(separator + 1) };
        }
    }

    /// <summary>Serves /auth: the session of the caller, a login by provider, or logout.</summary>
    public class AuthenticateService : Service
    {
        public object Any(Authenticate request)
        {
            var session = GetSession();
            if (string.IsNullOrEmpty(request.provider))
            {
                if (!session.IsAuthenticated)
                {
                    throw HttpError.Unauthorized("Not Authenticated");
                }
                return new AuthenticateResponse { UserId = session.UserAuthId, SessionId = session.Id, UserName = session.UserName, DisplayName = session.DisplayName };
            }

            if (string.Equals(request.provider, "logout", StringComparison.OrdinalIgnoreCase))
            {
                Request.RemoveSession();
                return new AuthenticateResponse();
            }

            var authProvider = Request.GetAppHost().GetPlugin<AuthFeature>().AuthProviders
                .FirstOrDefault(p => string.Equals(p.Provider, request.provider, StringComparison.OrdinalIgnoreCase));
            if (authProvider == null)
            {
                throw HttpError.NotFound("No configured provider for '" + request.provider + "'");
            }
            return authProvider.Authenticate(this, session, request);
        }
    }

    /// <summary>A user: name, salted password hash, roles and permissions.</summary>
    public class UserAuth
    {
        public UserAuth()
        {
            Roles = new List<string>();
            Permissions = new List<string>();
        }

        [AutoIncrement]
        public int Id { get; set; }

        [Index(Unique = true)]
        public string UserName { get; set; }

        public string Email { get; set; }

        public string DisplayName { get; set; }

        public string Salt { get; set; }

        public string PasswordHash { get; set; }

        public List<string> Roles { get; set; }

        public List<string> Permissions { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ModifiedDate { get; set; }
    }

    /// <summary>Where the users are kept.</summary>
    public interface IUserAuthRepository
    {
        UserAuth CreateUserAuth(UserAuth newUser, string password);

        UserAuth UpdateUserAuth(UserAuth existingUser, UserAuth newUser, string password);

        void SaveUserAuth(UserAuth userAuth);

        UserAuth GetUserAuthByUserName(string userName);

        bool TryAuthenticate(string userName, string password, out UserAuth userAuth);
    }

    /// <summary>The users in the UserAuth table of a database.</summary>
    public class OrmLiteAuthRepository : IUserAuthRepository
    {
        private const int SaltSize = 16;
        private const int HashSize = 32;
        private const int Iterations = 10000;

        private readonly IDbConnectionFactory dbFactory;

        public OrmLiteAuthRepository(IDbConnectionFactory dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        /// <summary>Creates the UserAuth table unless it exists.</summary>
        public void InitSchema()
        {
            using (var db = dbFactory.OpenDbConnection())
            {
                db.CreateTableIfNotExists<UserAuth>();
            }
        }

        public UserAuth CreateUserAuth(UserAuth newUser, string password)
        {
            if (string.IsNullOrEmpty(newUser.UserName))
            {
                throw new ArgumentNullException("UserName");
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }
            if (GetUserAuthByUserName(newUser.UserName) != null)
            {
                throw new ArgumentException("User " + newUser.UserName + " already exists");
            }

            SetPassword(newUser, password);
            newUser.CreatedDate = newUser.ModifiedDate = DateTime.UtcNow;
            using (var db = dbFactory.OpenDbConnection())
            {
                newUser.Id = (int)db.Insert(newUser, selectIdentity: true);
            }
            return newUser;
        }

        public UserAuth UpdateUserAuth(UserAuth existingUser, UserAuth newUser, string password)
        {
            if (!string.IsNullOrEmpty(password))
            {
                SetPassword(newUser, password);
            }
            else
            {
                newUser.Salt = existingUser.Salt;
                newUser.PasswordHash = existingUser.PasswordHash;
            }
            newUser.Id = existingUser.Id;
            newUser.CreatedDate = existingUser.CreatedDate;
            newUser.ModifiedDate = DateTime.UtcNow;
            using (var db = dbFactory.OpenDbConnection())
            {
                db.Update(newUser);
            }
            return newUser;
        }

        public void SaveUserAuth(UserAuth userAuth)
        {
            userAuth.ModifiedDate = DateTime.UtcNow;
            using (var db = dbFactory.OpenDbConnection())
            {
                if (userAuth.Id == 0)
                {
                    userAuth.CreatedDate = userAuth.ModifiedDate;
                    userAuth.Id = (int)db.Insert(userAuth, selectIdentity: true);
                }
                else
                {
                    db.Update(userAuth);
                }
            }
        }

        public UserAuth GetUserAuthByUserName(string userName)
        {
            if (userName == null)
            {
                return null;
            }
            using (var db = dbFactory.OpenDbConnection())
            {
                return db.Select<UserAuth>(u => u.UserName == userName).FirstOrDefault();
            }
        }

        public bool TryAuthenticate(string userName, string password, out UserAuth userAuth)
        {
            userAuth = GetUserAuthByUserName(userName);
            if (userAuth == null || string.IsNullOrEmpty(userAuth.Salt) || string.IsNullOrEmpty(userAuth.PasswordHash) || password == null)
            {
                userAuth = null;
                return false;
            }

            var expected = Convert.FromBase64String(userAuth.PasswordHash);
            var actual = Hash(password, Convert.FromBase64String(userAuth.Salt));
            var difference = expected.Length ^ actual.Length;
            for (var i = 0; i < Math.Min(expected.Length, actual.Length); i++)
            {
                difference |= expected[i] ^ actual[i];
            }
            if (difference != 0)
            {
                userAuth = null;
                return false;
            }
            return true;
        }

        internal static void SetPassword(UserAuth userAuth, string password)
        {
            var salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            userAuth.Salt = Convert.ToBase64String(salt);
            userAuth.PasswordHash = Convert.ToBase64String(Hash(password, salt));
        }

        internal static byte[] Hash(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations))
            {
                return pbkdf2.GetBytes(HashSize);
            }
        }
    }
}
