/*
 * Wires the device web service into a ServiceStack HTTP listener. It maps request types to REST
 * paths and verbs, installs session authentication backed by an in-memory user repository and a
 * memory cache, and sets up cross-origin handling. Each method only registers routes, plugins,
 * handlers or filters on the listener and the Funq container. They affect requests handled after
 * the calls.
 */
using System;
using Funq;
using ServiceStack;
using ServiceStack.CacheAccess;
using ServiceStack.CacheAccess.Providers;
using ServiceStack.ServiceInterface;
using ServiceStack.ServiceInterface.Auth;
using ServiceStack.WebHost.Endpoints;
using ServiceStack.WebHost.Endpoints.Support;
using ServiceStack.ServiceHost;
using ServiceStack.ServiceInterface.Cors;
using ServiceStack.ServiceInterface.ServiceModel;

using Garvevik.WebServiceModel;


namespace Garvevik.Device.ServiceInterface
{
  public static class Configuration
  {
    public static void AddRoute(HttpListenerBase listener)
    {
      // A path may appear more than once with different verbs. For example, /api/users/{Username}
      // picks the patch, get or delete request type by HTTP method, and binds Username from the
      // path segment.
      listener.Routes
        .Add<CommandReboot>("/api/command/reboot", "POST")
        .Add<ContextRequest>("/api/context", "GET")
        .Add<InfoRequest>("/api/context/info", "GET")
        .Add<MonitorEdidRequest>("/api/context/info/monitor_edid", "GET")
        .Add<GetDefaultSettingsRequest>("/api/context/info/default_settings", "GET")
        .Add<GetSettingsRequest>("/api/context/settings", "GET")
        .Add<SetSettingsRequest>("/api/context/settings", "PUT")
        .Add<GetFriendlyNameRequest>("/api/context/settings/friendly_name", "GET")
        .Add<AudioOutRequest>("/api/context/settings/audio_out", "GET")
        .Add<HdmiAudioOutRequest>("/api/context/settings/audio_out/hdmi", "GET")
        .Add<AnalogAudioOutRequest>("/api/context/settings/audio_out/analog", "GET")
        .Add<VideoOutRequest>("/api/context/settings/video_out", "GET")
        .Add<ProcampsRequest>("/api/context/settings/video_out/procamps", "GET")
        .Add<GetNetworkRequest>("/api/context/settings/network", "GET")
        .Add<GetBootPartitionRequest>("/api/context/settings/boot_partition_select", "GET")
        .Add<SetBootPartitionRequest>("/api/context/settings/boot_partition_select", "PUT")
        .Add<GetAllUsersRequest>("/api/users", "GET")
        .Add<AddUserRequest>("/api/users", "POST")
        .Add<SetUserAccessCodeRequest>("/api/users/{Username}", "PATCH")
        .Add<GetUserRoleRequest>("/api/users/{Username}", "GET")
        .Add<DeleteUserRequest>("/api/users/{Username}", "DELETE")
        .Add<TimeRequest>("/api/time", "PUT");
    }

    public static void ConfigureAuth(HttpListenerBase listener, Container container)
    {
      // Sessions are AuthUserSession objects. Clients may sign in with HTTP Basic headers or with
      // posted credentials, and the last argument gives the login redirect path.
      listener.Plugins.Add(new AuthFeature(() => new AuthUserSession(), new IAuthProvider[] { new BasicAuthProvider(), new CredentialsAuthProvider() }, "~/login"));

      // Register an ICacheClient
      container.Register<ICacheClient>(new MemoryCacheClient());
      // The same repository instance is registered as IUserAuthRepository, so user accounts kept
      // through it are held in process memory.
      var userRepo = new InMemoryAuthRepository();
      container.Register<IUserAuthRepository>(userRepo);

      UserAuthenticationAuthorization.Init();
    }

    public static void ConfigureCors(HttpListenerBase listener, Container container)
    {
      // Allows any origin, the listed verbs and the Content-Type, Allow and Authorization request
      // headers.
      listener.Plugins.Add(new CorsFeature("*", "GET, POST, PUT, DELETE, PATCH, OPTIONS",
                                            "Content-Type, Allow, Authorization", false));

      // Ends the response at once without reaching any service.
      var emitGlobalHeadersHandler = new CustomActionHandler((httpReq, httpRes) => httpRes.EndRequest());

      // Every OPTIONS request is answered by the handler above. Returning null for other methods
      // leaves them to normal routing.
      listener.Config.RawHttpHandlers.Add(httpReq =>
        httpReq.HttpMethod == "OPTIONS" ? emitGlobalHeadersHandler : null);

      // Echoes the caller's Origin header, with the name matched case-insensitively, as
      // Access-Control-Allow-Origin. Requests without an Origin header get nothing from this
      // filter.
      listener.PreRequestFilters.Add((httpReq, httpRes) =>
                                     {
                                       foreach (var key in httpReq.Headers.AllKeys)
                                       {
                                         if (key.Equals("origin", StringComparison.InvariantCultureIgnoreCase))
                                         {
                                           var origin = httpReq.Headers[key];
                                           httpRes.AddHeader("Access-Control-Allow-Origin", origin);
                                         }
                                       }
                                     });
    }

    private static IAuthSession CreateSession()
    {
      return new AuthUserSession();
    }
  }
}
