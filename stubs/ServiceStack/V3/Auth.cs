// Stands in for the ServiceStack framework (not served), its v3 API: the Auth types of namespace
// ServiceStack.ServiceInterface.Auth. The providers and the session are the core's (Auth.cs) under
// their v3 names; InMemoryAuthRepository keeps the users in this process's memory, passwords only
// as the core's salted hash. Only the members the device code uses.
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack.Auth;

namespace ServiceStack.ServiceInterface.Auth
{
    /// <summary>A user session.</summary>
    public interface IAuthSession : ServiceStack.Auth.IAuthSession
    {
    }

    /// <summary>A way to log in.</summary>
    public interface IAuthProvider : ServiceStack.Auth.IAuthProvider
    {
    }

    /// <summary>Login with a user name and a password, at /auth/credentials.</summary>
    public class CredentialsAuthProvider : ServiceStack.Auth.CredentialsAuthProvider, IAuthProvider
    {
    }

    /// <summary>Login with the "Authorization: Basic" header, at /auth/basic or on any guarded request.</summary>
    public class BasicAuthProvider : ServiceStack.Auth.BasicAuthProvider, IAuthProvider
    {
    }

    /// <summary>A user, with the hash of the digest login besides the password's.</summary>
    public class UserAuth : ServiceStack.Auth.UserAuth
    {
        public string DigestHa1Hash { get; set; }
    }

    /// <summary>Where the users are kept.</summary>
    public interface IUserAuthRepository : ServiceStack.Auth.IUserAuthRepository
    {
        /// <summary>All the users, by Id.</summary>
        List<ServiceStack.Auth.UserAuth> GetUserAuths();

        void DeleteUserAuth(string userAuthId);
    }

    /// <summary>The users in this process's memory.</summary>
    public class InMemoryAuthRepository : IUserAuthRepository
    {
        private readonly object syncLock = new object();
        private readonly Dictionary<int, ServiceStack.Auth.UserAuth> users = new Dictionary<int, ServiceStack.Auth.UserAuth>();

        public ServiceStack.Auth.UserAuth CreateUserAuth(ServiceStack.Auth.UserAuth newUser, string password)
        {
            if (string.IsNullOrEmpty(newUser.UserName))
            {
                throw new ArgumentNullException("UserName");
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }

            lock (syncLock)
            {
                if (GetUserAuthByUserName(newUser.UserName) != null)
                {
                    throw new ArgumentException("User " + newUser.UserName + " already exists");
                }
                OrmLiteAuthRepository.SetPassword(newUser, password);
                newUser.CreatedDate = newUser.ModifiedDate = DateTime.UtcNow;
                newUser.Id = NextId();
                users[newUser.Id] = newUser;
            }
            return newUser;
        }

        public ServiceStack.Auth.UserAuth UpdateUserAuth(ServiceStack.Auth.UserAuth existingUser, ServiceStack.Auth.UserAuth newUser, string password)
        {
            if (!string.IsNullOrEmpty(password))
            {
                OrmLiteAuthRepository.SetPassword(newUser, password);
            }
            else
            {
                newUser.Salt = existingUser.Salt;
                newUser.PasswordHash = existingUser.PasswordHash;
            }
            newUser.Id = existingUser.Id;
            newUser.CreatedDate = existingUser.CreatedDate;
            newUser.ModifiedDate = DateTime.UtcNow;
            lock (syncLock)
            {
                users[newUser.Id] = newUser;
            }
            return newUser;
        }

        /// <summary>Keeps the user as it is (its password hash too); a user without Id gets a new one.</summary>
        public void SaveUserAuth(ServiceStack.Auth.UserAuth userAuth)
        {
            lock (syncLock)
            {
                userAuth.ModifiedDate = DateTime.UtcNow;
                if (userAuth.Id == 0)
                {
                    userAuth.CreatedDate = userAuth.ModifiedDate;
                    userAuth.Id = NextId();
                }
                users[userAuth.Id] = userAuth;
            }
        }

        public ServiceStack.Auth.UserAuth GetUserAuthByUserName(string userName)
        {
            lock (syncLock)
            {
                return users.Values.FirstOrDefault(u => u.UserName == userName);
            }
        }

        public bool TryAuthenticate(string userName, string password, out ServiceStack.Auth.UserAuth userAuth)
        {
            userAuth = GetUserAuthByUserName(userName);
            if (userAuth == null || string.IsNullOrEmpty(userAuth.Salt) || string.IsNullOrEmpty(userAuth.PasswordHash) || password == null)
            {
                userAuth = null;
                return false;
            }

            var expected = Convert.FromBase64String(userAuth.PasswordHash);
            var actual = OrmLiteAuthRepository.Hash(password, Convert.FromBase64String(userAuth.Salt));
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

        public List<ServiceStack.Auth.UserAuth> GetUserAuths()
        {
            lock (syncLock)
            {
                return users.Values.OrderBy(u => u.Id).ToList();
            }
        }

        public void DeleteUserAuth(string userAuthId)
        {
            lock (syncLock)
            {
                users.Remove(int.Parse(userAuthId));
            }
        }

        private int NextId()
        {
            return users.Count == 0 ? 1 : users.Keys.Max() + 1;
        }
    }
}
