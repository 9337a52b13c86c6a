using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Configuration;
using ServiceStack.OrmLite;
using QUALETRO.Types;
using QUALETRO.WebServiceHost.Utils;
using QUALETRO.WebServiceModel;
using QUALETRO.WebServiceModel.Private;
using Utilities.Device;
using StreamInformation = QUALETRO.WebServiceModel.Private.StreamInformation;

namespace QUALETRO.Device.ServiceInterface
{
    /// <summary>
    /// The web API of the device: its context, settings and friendly name, its users, the reboot
    /// command and the streams it sends.
    /// </summary>
    public class DeviceServices : Service
    {
        private const string RebootToolPath = "/usr/local/bin/SolvitraReboot";

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Context

        public ContextResponse Get(ContextRequest request)
        {
            return new ContextResponse
            {
                Context = DeviceContextHelper.Instance.GetContext(request),
                Result = new Result(ResultValue.Success, "Get_ContextRequest")
            };
        }

        [Authenticate]
        [RequiredPermission("CanApply")]
        public SetSettingsRequestResponse Put(SetSettingsRequest request)
        {
            return new SetSettingsRequestResponse
            {
                Result = new AggregateResult(DeviceContextHelper.Instance.UpdateSettings(request.Settings)),
                Context = DeviceContextHelper.Instance.GetContext(new ContextRequest())
            };
        }

        public FriendlyNameRequestResponse Get(GetFriendlyNameRequest request)
        {
            return new FriendlyNameRequestResponse
            {
                FriendlyName = DeviceContextHelper.Instance.FriendlyName,
                Result = new Result(ResultValue.Success, "Get_GetFriendlyNameRequest")
            };
        }

        [Authenticate]
        [RequiredPermission("CanApply")]
        public FriendlyNameRequestResponse Put(SetFriendlyNameRequest request)
        {
            return new FriendlyNameRequestResponse
            {
                Result = DeviceContextHelper.Instance.UpdateFriendlyName(request.FriendlyName),
                FriendlyName = DeviceContextHelper.Instance.FriendlyName
            };
        }

        #endregion
        #region Users

        [Authenticate]
        [RequiredPermission("CanEditUserTable")]
        public GetUsersResponse Get(GetUsers request)
        {
            var response = new GetUsersResponse();
            foreach (var u in Db.Select<UserAuth>())
            {
                response.Users.Add(new User
                {
                    Name = u.UserName,
                    IsAdmin = u.Roles.Contains(RoleNames.Admin),
                    IsDefaultAdmin = u.Roles.Contains(UserDatabase.DefaultAdminRole),
                    Permissions = u.Permissions.Select(p => UserPermissionsConverter.Convert(p)).ToList()
                });
            }

            return response;
        }

        /// <summary>
        /// Adds a user. The default admin may add only an admin, the first actual admin, which
        /// replaces it.
        /// </summary>
        [Authenticate]
        public Result Put(UserRequest request)
        {
            var session = SessionAs<AuthUserSession>();
            bool byDefaultAdmin = session.HasRole(UserDatabase.DefaultAdminRole);
            if (!byDefaultAdmin && !session.HasRole(RoleNames.Admin) && !session.HasPermission("CanEditUserTable"))
            {
                throw HttpError.Forbidden("Invalid Permission");
            }

            if (request.IsAdmin ? !byDefaultAdmin && !session.HasRole(RoleNames.Admin) : byDefaultAdmin)
            {
                return new Result(ResultValue.OperationInvalid, "Put_UserRequest",
                    byDefaultAdmin ? "The default admin can only add the first admin." : "Non admin user tried to add an admin user.");
            }

            var existingNames = Db.Select<UserAuth>().Select(u => u.UserName);
            var validity = Sv2CredentialValidation.ValidateUserName(request.Name, existingNames);
            if (validity == CredentialValidity.NoError)
            {
                validity = Sv2CredentialValidation.ValidatePassword(request.Name, request.Password);
            }

            if (validity != CredentialValidity.NoError)
            {
                return new Result(ResultValue.InvalidParameters, "Put_UserRequest", $"Invalid user name or password. {validity}");
            }

            var user = new UserAuth
            {
                UserName = request.Name,
                Permissions = (request.Permissions ?? new List<UserPermissions>()).Select(p => UserPermissionsConverter.Convert(p)).ToList()
            };
            if (request.IsAdmin)
            {
                user.Roles.Add(RoleNames.Admin);
            }

            TryResolve<IUserAuthRepository>().CreateUserAuth(user, request.Password);
            if (byDefaultAdmin)
            {
                Db.Delete<UserAuth>(u => u.UserName == UserDatabase.DefaultAdminUserName);
                Request.RemoveSession();
            }

            DeviceContextHelper.Instance.UserAccountsChanged();
            return new Result(ResultValue.Success, "Put_UserRequest");
        }

        [Authenticate]
        [RequiredPermission("CanEditUserTable")]
        public AggregateResult Post(EditUserRequest request)
        {
            var repo = TryResolve<IUserAuthRepository>();
            var userAuth = repo.GetUserAuthByUserName(request.Name);
            if (userAuth == null)
            {
                return new AggregateResult(ResultValue.LookupFailed, "Post_EditUserRequest", $"User {request.Name} to edit not found.");
            }

            if (userAuth.Roles.Contains(RoleNames.Admin) != request.IsAdmin)
            {
                if (!SessionAs<AuthUserSession>().HasRole(RoleNames.Admin))
                {
                    return new AggregateResult(ResultValue.OperationInvalid, "Post_EditUserRequest", "Non admin user tried to change the admin role.");
                }

                if (request.IsAdmin)
                {
                    userAuth.Roles.Add(RoleNames.Admin);
                }
                else
                {
                    userAuth.Roles.Remove(RoleNames.Admin);
                }
            }

            userAuth.Permissions = request.Permissions.Select(p => UserPermissionsConverter.Convert(p)).ToList();
            repo.SaveUserAuth(userAuth);
            DeviceContextHelper.Instance.UserAccountsChanged();
            return new AggregateResult(ResultValue.Success, "Post_EditUserRequest");
        }

        [Authenticate]
        [RequiredPermission("CanEditUserTable")]
        public AggregateResult Delete(DeleteUserRequest request)
        {
            var users = Db.Select<UserAuth>();
            var userAuth = users.FirstOrDefault(u => string.Equals(u.UserName, request.Username, StringComparison.OrdinalIgnoreCase));
            if (userAuth == null)
            {
                return new AggregateResult(ResultValue.LookupFailed, "Delete_DeleteUserRequest", $"User {request.Username} to delete not found.");
            }

            if (userAuth.Roles.Contains(RoleNames.Admin))
            {
                if (!SessionAs<AuthUserSession>().HasRole(RoleNames.Admin))
                {
                    return new AggregateResult(ResultValue.OperationInvalid, "Delete_DeleteUserRequest", "Non admin user tried to remove an admin user.");
                }

                if (users.Count(u => u.Roles.Contains(RoleNames.Admin)) < 2)
                {
                    return new AggregateResult(ResultValue.OperationInvalid, "Delete_DeleteUserRequest", "Tried to delete the last admin.");
                }
            }

            Db.Delete(userAuth);
            DeviceContextHelper.Instance.UserAccountsChanged();
            return new AggregateResult(ResultValue.Success, "Delete_DeleteUserRequest");
        }

        /// <summary>
        /// A user may change their own password; changing another's takes CanEditUserTable, and an
        /// admin's, the Admin role.
        /// </summary>
        [Authenticate]
        public Result Post(SetUserPasswordRequest request)
        {
            var session = SessionAs<AuthUserSession>();
            bool otherAccount = !string.Equals(session.UserName, request.UserName, StringComparison.OrdinalIgnoreCase);
            if (otherAccount && !session.HasRole(RoleNames.Admin) && !session.HasPermission("CanEditUserTable"))
            {
                return new Result(ResultValue.OperationFailed, "Post_SetUserPasswordRequest", "User cannot change the password.");
            }

            var validity = Sv2CredentialValidation.ValidatePassword(request.UserName, request.Password);
            if (validity != CredentialValidity.NoError)
            {
                return new Result(ResultValue.OperationInvalid, "Post_SetUserPasswordRequest", $"Password is not valid. {validity}");
            }

            var repo = TryResolve<IUserAuthRepository>();
            var userAuth = repo.GetUserAuthByUserName(request.UserName);
            if (userAuth == null)
            {
                return new Result(ResultValue.LookupFailed, "Post_SetUserPasswordRequest", $"User {request.UserName} not found.");
            }

            if (userAuth.Roles.Contains(UserDatabase.DefaultAdminRole))
            {
                return new Result(ResultValue.OperationInvalid, "Post_SetUserPasswordRequest", "Cannot change the password of the default Admin.");
            }

            if (otherAccount && userAuth.Roles.Contains(RoleNames.Admin) && !session.HasRole(RoleNames.Admin))
            {
                return new Result(ResultValue.OperationInvalid, "Post_SetUserPasswordRequest", "Non admin user tried to overwrite the password of an admin.");
            }

            repo.UpdateUserAuth(userAuth, userAuth, request.Password);
            DeviceContextHelper.Instance.UserAccountsChanged();
            return new Result(ResultValue.Success, "Post_SetUserPasswordRequest");
        }

        #endregion
        #region Commands

        [Authenticate]
        [RequiredPermission("CanReboot")]
        public Result Post(RebootRequest request)
        {
            Log.Info($"Reboot requested by {SessionAs<AuthUserSession>().UserName} from {Request.RemoteIp}.");
            DeviceHelper.ExecuteProcess("sync", string.Empty, ProcessStartType.Launch);

            // The answer goes out before the device goes down.
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(1000);
                DeviceHelper.ExecuteProcess(RebootToolPath, string.Empty, ProcessStartType.Launch);
            });

            return new Result(ResultValue.Success, "Post_RebootRequest");
        }

        #endregion
        #region Private

        /// <summary>
        /// The streams of the streamers of the pipeline, at the address the client reached the device by.
        /// </summary>
        public GetStreamsResponse Get(GetStreamsRequest request)
        {
            string unitAddress = new Uri("http://" + Request.Headers["Host"]).DnsSafeHost;
            var streams = new List<StreamInformation>();
            foreach (var module in DeviceContextHelper.Instance.GetSettings().Pipeline.Modules)
            {
                var streamSettings = StreamingProtocolSettingsBase.GetStreamBaseSettings(module);

                // RTP streams have no stream URL.
                if (streamSettings == null || streamSettings is RTPSettings)
                {
                    continue;
                }

                string url = streamSettings.GetStreamURL(unitAddress);
                if (!string.IsNullOrEmpty(url))
                {
                    streams.Add(new StreamInformation { Uri = new Uri(url) });
                }
            }

            return new GetStreamsResponse { Streams = streams };
        }

        #endregion
    }
}
