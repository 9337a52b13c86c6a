using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ServiceStack.ServiceInterface.Auth;
using ServiceStack.WebHost.Endpoints.Support;

using Garvevik.Device.Types;
using Garvevik.Types;


namespace Garvevik.Device.ServiceInterface
{
  /// <summary>
  /// The users of the web services: the device's saved user repository (<see cref="UserRepositoryFile"/>,
  /// through the precompiled model), loaded into the host's user repository, where the logins
  /// find them. A user has one role, its UserRole's name. While no admin is saved, the user
  /// <see cref="DefaultAdminUserName"/> (Admin) is created with the password that the environment
  /// variable <see cref="DefaultAdminPasswordVariable"/> gives.
  /// </summary>
  public static class UserAuthenticationAuthorization
  {
    public const string UserRepositoryFile = "/rw/config/Users.bin";

    public const string DefaultAdminUserName = "admin";

    public const string DefaultAdminPasswordVariable = "GARVEVIK_DEFAULT_ADMIN_PASSWORD";

    private static readonly GarvevikDeviceTypesSerializer model = new GarvevikDeviceTypesSerializer();

    private static readonly object syncLock = new object();

    public static void Init()
    {
      var repository = HttpListenerBase.Instance.Container.Resolve<IUserAuthRepository>();

      if (File.Exists(UserRepositoryFile))
      {
        using (var file = File.OpenRead(UserRepositoryFile))
        {
          var saved = (UserRepository)model.Deserialize(file, null, typeof(UserRepository));
          foreach (var credential in saved.Users)
          {
            var userAuth = new UserAuth
            {
              Id = credential.Id,
              UserName = credential.UserName,
              DisplayName = credential.DisplayName,
              PasswordHash = credential.PasswordHash,
              Salt = credential.Salt,
              DigestHa1Hash = credential.DigestHa1Hash
            };
            userAuth.Roles.Add(credential.Role.ToString());
            repository.SaveUserAuth(userAuth);
          }
        }
      }

      if (!repository.GetUserAuths().Any(u => GetRole(u.Roles) == UserRole.Admin))
      {
        var password = Environment.GetEnvironmentVariable(DefaultAdminPasswordVariable);
        if (string.IsNullOrEmpty(password))
        {
          Console.WriteLine("No admin user is saved and {0} does not give the password of the default admin.", DefaultAdminPasswordVariable);
          return;
        }

        var defaultAdmin = new UserAuth { UserName = DefaultAdminUserName, DisplayName = DefaultAdminUserName };
        defaultAdmin.Roles.Add(UserRole.Admin.ToString());
        repository.CreateUserAuth(defaultAdmin, password);
        Save(repository);
      }
    }

    /// <summary>
    /// The role of a user: the UserRole its roles name (Nobody for none).
    /// </summary>
    public static UserRole GetRole(List<string> roles)
    {
      var role = roles.FirstOrDefault();
      return role == null ? UserRole.Nobody : (UserRole)Enum.Parse(typeof(UserRole), role);
    }

    /// <summary>
    /// Writes the users of the repository to the device's saved user repository.
    /// </summary>
    public static void Save(IUserAuthRepository repository)
    {
      var saved = new UserRepository();
      foreach (var userAuth in repository.GetUserAuths())
      {
        var digest = userAuth as UserAuth;
        saved.Users.Add(new UserCredential
        {
          Id = userAuth.Id,
          UserName = userAuth.UserName,
          PasswordHash = userAuth.PasswordHash,
          Salt = userAuth.Salt,
          DigestHa1Hash = digest != null ? digest.DigestHa1Hash : null,
          DisplayName = userAuth.DisplayName,
          Role = GetRole(userAuth.Roles)
        });
      }

      lock (syncLock)
      {
        using (var file = File.Create(UserRepositoryFile))
        {
          model.Serialize(file, saved);
        }
      }
    }
  }
}
