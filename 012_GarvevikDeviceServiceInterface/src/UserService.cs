using System.Collections.Generic;
using ServiceStack.ServiceInterface;
using ServiceStack.ServiceInterface.Auth;

using Garvevik.Types;
using Garvevik.WebServiceModel;


namespace Garvevik.Device.ServiceInterface
{
  /// <summary>
  /// The user accounts: any logged-in user reads them, an admin changes them. Each change is saved
  /// to the device's user repository and bumps the user account mark.
  /// </summary>
  [Authenticate]
  public class UserService : Service
  {
    public Dictionary<string, UserRole> Get(GetAllUsersRequest request)
    {
      var users = new Dictionary<string, UserRole>();
      foreach (var userAuth in Repository.GetUserAuths())
      {
        users[userAuth.UserName] = UserAuthenticationAuthorization.GetRole(userAuth.Roles);
      }
      return users;
    }

    public GetUserRoleRequestResponse Get(GetUserRoleRequest request)
    {
      var userAuth = Repository.GetUserAuthByUserName(request.Username);
      return new GetUserRoleRequestResponse
        {
          Role = userAuth == null ? UserRole.Nobody : UserAuthenticationAuthorization.GetRole(userAuth.Roles)
        };
    }

    [RequiredRole("Admin")]
    public Result Post(AddUserRequest request)
    {
      var userAuth = new UserAuth { UserName = request.Username, DisplayName = request.Username };
      userAuth.Roles.Add(request.Role.ToString());
      Repository.CreateUserAuth(userAuth, request.AccessCode);

      return Changed();
    }

    [RequiredRole("Admin")]
    public Result Patch(SetUserAccessCodeRequest request)
    {
      var existing = Repository.GetUserAuthByUserName(request.Username);
      if (existing == null || string.IsNullOrEmpty(request.AccessCode))
      {
        return NotChanged(existing == null ? ResultValue.NotFound : ResultValue.ErrorInvalidParamReceived);
      }

      var userAuth = new UserAuth { UserName = existing.UserName, DisplayName = existing.DisplayName, DigestHa1Hash = (existing as UserAuth)?.DigestHa1Hash };
      userAuth.Roles.AddRange(existing.Roles);
      Repository.UpdateUserAuth(existing, userAuth, request.AccessCode);

      return Changed();
    }

    [RequiredRole("Admin")]
    public Result Delete(DeleteUserRequest request)
    {
      var existing = Repository.GetUserAuthByUserName(request.Username);
      if (existing == null)
      {
        return NotChanged(ResultValue.NotFound);
      }

      Repository.DeleteUserAuth(existing.Id.ToString());

      return Changed();
    }

    private IUserAuthRepository Repository
    {
      get { return TryResolve<IUserAuthRepository>(); }
    }

    private Result Changed()
    {
      UserAuthenticationAuthorization.Save(Repository);
      DeviceContextHelper.Instance.UpdateUserAccountMark();

      return new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Success, ResultSource.WebService);
    }

    private static Result NotChanged(ResultValue value)
    {
      return new DeviceResult(GarvevikParfile.SerialNumber, value, ResultSource.WebService);
    }
  }
}
