/*
 * Builds the decoder web API on ServiceStack in two host variants, each registering the license
 * from app settings and delegating setup to the shared extension class. The extension class keeps
 * a list of service descriptors, each a registration delegate paired with a reuse scope. Populate
 * inspects each descriptor by reflection, registers it, and hooks IInitializableService.Initialize
 * into the registration. It then adds platform services only when they report themselves
 * available, and resolves key services in a fixed order so they start at boot. Configure()
 * installs a matching JSON type writer and type finder for type names. The production host raises
 * the boot mark after setup; the self host adds test registrations and permissions around it.
 */
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using ServiceStack.Web;
using QUALETRO.WebServiceHost;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using log4net;
using ValvoRo.Utils;
using RenvoNix.Device;
using RenvoNix.Device.OSD;
using RenvoNix.Device.QUALETRO.Pipeline;
using RenvoNix.FileSystem;
using RenvoNix.FileSystem.MediaFinder;
using RenvoNix.FileSystem.Settings;
using RenvoNix.Network;
using RenvoNix.Network.DateTimeContext;
using RenvoNix.Network.NetworkContext;
using RenvoNix.Utils;
using RenvoNix.Network.PowerStreamWebAPI.Interfaces;
using RenvoNix.Network.SystemdContext;
using ServiceStack.Caching;
using ServiceStack.Configuration;
using ServiceStack.Text;
using TimeProvider = RenvoNix.Device.TimeProvider;

namespace RenvoNix.Network.PowerStreamWebAPI
{
    public class PowerStreamWebAPIHost : AppHostBase, IPowerStreamWebAPIHost
    {
        /// <summary>
        /// Audit logger taken from the entry assembly's log repository.
        /// </summary>
        private static readonly Log4NetExt LogAudit = new Log4NetExt(LogManager.GetLogger(Assembly.GetEntryAssembly()!, "AuditLogger"));
        public PowerStreamWebAPIHost() : base("Matrox Garvevik 6100 Series Web API - decoder programming reference", typeof(PowerStreamWebAPIService).Assembly)
        {
            var license = AppSettings.GetString("servicestack:license");
            // A missing license stops construction of the production host.
            if (license is null) throw new Exception("Servicestack license is missing from application configuration file.");
            Licensing.RegisterLicense(license);
        }

        public override void Configure(Funq.Container container)
        {
            PowerStreamWebAPIHostExtensions.Configure(this, container);
            LogAudit.Info("[Audit] Application is booting up.");
            var smc = container.Resolve<ISettingsContext>();
            // Runs after shared setup, so each start raises BootMark by one, and
            // PowerStreamWebAPIContext stamps that value into every context reply.
            smc.BootMark++;
        }

        /// <summary>
        /// Explicit interface members expose the base host's settings, config, plugins and
        /// pre-request filters through IPowerStreamWebAPIHost.
        /// </summary>
        IAppSettings IPowerStreamWebAPIHost.AppSettings { get => base.AppSettings; set => base.AppSettings = value; }

        HostConfig IPowerStreamWebAPIHost.Config { get => base.Config; set => base.Config = value; }

        List<IPlugin> IPowerStreamWebAPIHost.Plugins { get => base.Plugins; set => base.Plugins = value; }

        List<Action<IRequest, IResponse>> IPowerStreamWebAPIHost.PreRequestFilters { get => base.PreRequestFilters; set => base.PreRequestFilters = value; }
    }

    public static partial class PowerStreamWebAPIHostExtensions
    {
        /// <summary>
        /// Each entry pairs a registration delegate with its reuse scope. Populate walks these in
        /// order and skips any service type already in the container.
        /// </summary>
        public static readonly List<(object descriptor, object reuseScope)> ServiceDescriptors = new List<(object descriptor, object reuseScope)>
        {
            CreateServiceDesc<TimeProvider, ITimeProvider>(Funq.ReuseScope.Container),
            CreateServiceDesc<MemoryCacheClient, ICacheClient>(Funq.ReuseScope.Container),
            CreateServiceDesc<FileSystem.FileSystem, FileSystem.IFileSystem>(Funq.ReuseScope.Container),
            CreateServiceDesc<BackgroundTaskManager, IBackgroundTaskManager>(Funq.ReuseScope.Container),
            CreateServiceDesc<DiskInformation, IDiskInformation>(Funq.ReuseScope.Container),
            CreateServiceDesc<MediaFinderContext, IMediaFinderContext>(Funq.ReuseScope.Container),
            CreateServiceDesc<FileSystem.MediaFinder.MediaFinder, IMediaFinder>(Funq.ReuseScope.Container),
            CreateServiceDesc<ISettingsContext>(c2 => SettingsContext.Restore(c2), Funq.ReuseScope.Container),
            CreateServiceDesc<Device.QUALETRO.SV2DeviceContext, IDeviceContext>(Funq.ReuseScope.Container),
            CreateServiceDesc<OSDContext, IOSDContext>(Funq.ReuseScope.Container),
            CreateServiceDesc<OSDController, IOSDController>(Funq.ReuseScope.Container),
            CreateServiceDesc<PowerStreamWebAPIContext, PowerStreamWebAPIContext>(Funq.ReuseScope.Container),
        };

        /// <summary>
        /// Wraps Register(factory) in a Func&lt;Container, IRegistration&lt;T&gt;&gt;, so Populate
        /// can read the service type T from the delegate's type.
        /// </summary>
        public static (object, object) CreateServiceDesc<T>(Func<Funq.Container, T> factory, Funq.ReuseScope reuseScope) => (
                    (Func<Funq.Container, Funq.IRegistration<T>>)(
                        c => c.Register(factory)),
                    reuseScope);

        /// <summary>
        /// List overloads append a descriptor and return the list so calls can be chained.
        /// </summary>
        public static List<(object, object)> CreateServiceDesc<T>(this List<(object, object)> list, Func<Funq.Container, T> factory, Funq.ReuseScope reuseScope)
        {
            list.Add(CreateServiceDesc<T>(factory, reuseScope));
            return list;
        }

        /// <summary>
        /// Maps the implementation T to the service type TAs, so the delegate's registration type
        /// carries TAs.
        /// </summary>
        public static (object, object) CreateServiceDesc<T, TAs>(Funq.ReuseScope reuseScope) where T : TAs =>
            ((Func<Funq.Container, Funq.IRegistration<TAs>>)(c => c.RegisterAs<T, TAs>()), reuseScope);

        public static List<(object, object)> CreateServiceDesc<T, TAs>(this List<(object, object)> list, Funq.ReuseScope reuseScope) where T : TAs
        {
            list.Add(CreateServiceDesc<T, TAs>(reuseScope));
            return list;
        }

        /// <summary>
        /// Registers a type as itself.
        /// </summary>
        public static (object, object) CreateServiceDesc<T>(Funq.ReuseScope reuseScope) =>
            CreateServiceDesc<T, T>(reuseScope);

        public static List<(object, object)> CreateServiceDesc<T>(this List<(object, object)> list, Funq.ReuseScope reuseScope)
        {
            list.Add(CreateServiceDesc<T>(reuseScope));
            return list;
        }

        /// <summary>
        /// Any descriptor that is not a Func&lt;Container, IRegistration&lt;X&gt;&gt; throws
        /// InvalidOperationException. Registration happens only when the container lacks X.
        /// </summary>
        public static Funq.Container Populate(this Funq.Container container, List<(object descriptor, object reuseScope)> descriptorList)
        {
            foreach (var (descriptor, reusScope) in descriptorList)
            {
                bool registered = false;

                // register by container delegate ("factory")
                var containerDelegateType = descriptor.GetType();
                var generic_delegate_t = typeof(Func<,>);

                // A descriptor whose type is not generic makes GetGenericTypeDefinition throw
                // before the shape check.
                if (generic_delegate_t.IsAssignableFrom(containerDelegateType.GetGenericTypeDefinition()) && reusScope is Funq.ReuseScope reuseScopeValue)
                {
                    var delegateGenericTypes = containerDelegateType.GetGenericArguments();
                    var generic_unnamed_IRegistration = typeof(Funq.IRegistration<>);
                    if (delegateGenericTypes.Length == 2 && delegateGenericTypes[0] == typeof(Funq.Container) && generic_unnamed_IRegistration.IsAssignableFrom(delegateGenericTypes[1].GetGenericTypeDefinition()))
                    {
                        registered = true;
                        // Example: the OSDContext/IOSDContext descriptor has type Func<Container,
                        // IRegistration<IOSDContext>>, so serviceType is IOSDContext.
                        var serviceType = delegateGenericTypes[1].GetGenericArguments()[0];
                        // An existing registration still counts as registered, so a skipped entry
                        // does not reach the exception below.
                        if (!container.Exists(serviceType))
                        {
                            var initializerType = typeof(Funq.IInitializable<>).MakeGenericType(serviceType);
                            // Invoking the delegate performs the registration, and its result is
                            // the registration object.
                            var newService = ((Delegate)descriptor).DynamicInvoke(container);

                            // If the registration supports IInitializable<X>, InitializedBy
                            // receives a callback that calls Initialize(container) on instances
                            // implementing IInitializableService, such as
                            // PowerStreamWebAPIContext.
                            if (initializerType.IsAssignableFrom(newService.GetType()))
                            {
                                var initializerInstance = initializerType.GetMethod("InitializedBy");
                                initializerInstance.Invoke(newService, new Action<Funq.Container, object>[] {
                                    (by, @do) => (@do as IInitializableService)?.Initialize(by)
                                });
                            }
                        }
                    }
                }

                if (!registered)
                    throw new InvalidOperationException("Unknown service description.");
            }

            // Platform contexts are added only when their IsAvailable check passes. Code that may
            // run without them uses TryResolve.
            if (ConnManNetworkContext.IsAvailable)
            {
                container.RegisterAutoWiredType(typeof(ConnManNetworkContext), typeof(INetworkContext), Funq.ReuseScope.Container);
                container.RegisterAutoWiredType(typeof(NetworkService), typeof(INetworkService), Funq.ReuseScope.Container);
            }

            if (SystemdContext.SystemdContext.IsAvailable)
            {
                container.RegisterAutoWiredType(typeof(SystemdContext.SystemdContext), typeof(ISystemdContext), Funq.ReuseScope.Container);
            }

            if (DateTimeContext.DateTimeContext.IsAvailable)
            {
                container.RegisterAutoWiredType(typeof(DateTimeContext.DateTimeContext), typeof(IDateTimeContext), Funq.ReuseScope.Container);                
                container.RegisterAutoWiredType(typeof(DateTimeService), typeof(IDateTimeService), Funq.ReuseScope.Container);
            }
            
            container.Resolve<IBackgroundTaskManager>(); //This force the start of backgroundtask manager.
            container.Resolve<IMediaFinderContext>(); //Force the mediascanning on startup
            // The device context is resolved before the OSD controller and pipeline, because the
            // pipeline is built from its Settings.
            var deviceContext = container.Resolve<IDeviceContext>(); //Force creation of device and also Initialize the device on startup.
            var pipelineController = container.TryResolve<IPipelineController>();

            container.Resolve<IOSDController>(); //force creation of the OSDController
            // The pipeline is set only when a pipeline controller is registered.
            pipelineController?.SetNewPipeline(deviceContext.Settings);

            return container;
        }

        public static void Configure()
        {
            // Writes "Namespace.Name", then any generic arguments, then ", " and the assembly
            // name, using "SV2Client" for the executing assembly. Each argument is written
            // recursively and bracketed, and the list is bracketed again, e.g. "[[A.B, X],[C.D,
            // Y]]".
            JsConfig.TypeWriter = type =>
            {
                string genericArgs = string.Empty;

                var generics = type.GetGenericArguments();
                // Non-generic types get no bracket part.
                if (generics.Count() > 0)
                {
#pragma warning restore CS8603 // Possible null reference return.
#pragma warning restore CS8604
                    var typeArgs = generics.Select(p => "[" + JsConfig.TypeWriter(p) + "]");
#pragma warning disable CS8604 // Possible null reference argument.
                    genericArgs = "[" + typeArgs.Join(",") + "]";

                }
#pragma warning restore CS8604 // Possible null reference argument.

                return (type.Namespace + "." + type.Name)
                        + genericArgs + ", "
                        + ((type.Assembly == Assembly.GetExecutingAssembly())
                            ? "SV2Client"
                            : type.Assembly.GetName().Name);
            };

            // Parse type back to type instance
            JsConfig.TypeFinder = typeInfo =>
            {
                // The greedy type group backtracks to the last ", ", so the bracketed generic part
                // stays in the type group. The namespace group ends up holding the assembly name.
                var outerTypeRe = new System.Text.RegularExpressions.Regex("^(?<type>[^:]+), (?<namespace>.*)$");
                var outerTypeTest = outerTypeRe.Match(typeInfo);

                if (!outerTypeTest.Success)
                    throw new NotImplementedException("Could interpret typeinfo: " + typeInfo);

                // Splits the name before the first bracket from the trailing generic chunk.
                var innerTypeRe = new System.Text.RegularExpressions.Regex(@"^(?<typename>[^\[\]]+)(?<genericArgs>\[.*\])?$");

                var @namespace = outerTypeTest.Groups["namespace"].Value;
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                var typeName = outerTypeTest.Groups["type"].Value;
#pragma warning restore CS8602

                var innerTypeTest = innerTypeRe.Match(typeName);

                if (!innerTypeTest.Success)
                    throw new NotImplementedException("Could interpret typeinfo's type: " + typeName);

                var realTypeName = innerTypeTest.Groups["typename"]?.Value;
                var genericArgsChunk = innerTypeTest.Groups["genericArgs"]?.Value;

                // Three lookups are tried in order, and the first non-null result wins.
                var type = System.Type.GetType(@namespace + "." + realTypeName);

                // Types of another assembly (the model types of QUALETRO) are found in the
                // assembly the writer names.
                if (type == null)
                    type = System.Type.GetType(realTypeName + ", " + @namespace, false);

                if (type == null)
                    type = System.Type.GetType(realTypeName);

                if (!string.IsNullOrEmpty(genericArgsChunk))
                {
                    // Example: "[[A.B, X],[C.D, Y]]" trims to "[A.B, X],[C.D, Y". Splitting on
                    // "]," and dropping each leading "[" yields "A.B, X" and "C.D, Y".
                    var genericArgs = genericArgsChunk
                        .Substring(1, genericArgsChunk.Length - 3)
                        .Split("],").Select(p => p.Substring(1).Trim());

                    // Each argument is resolved recursively through this same finder, so nested
                    // generic names are handled the same way.
                    var genericTypes = genericArgs.Select(p => JsConfig.TypeFinder(p.Trim())).ToArray();

#pragma warning restore CS8604 // Possible null reference argument.
                    type = type.MakeGenericType(genericTypes);
                }

                return type;
            };
        }

        public static void AllowOriginFilter(IRequest httpReq, IResponse httpRes)
        {
            // Every Origin header, matched case-insensitively, is echoed back as
            // Access-Control-Allow-Origin. A request with no Origin header gets no such header.
            for (var i = 0; i < httpReq.Headers.AllKeys.Length; i++)
            {
                var header = httpReq.Headers.AllKeys[i];
                if (header.EqualsIgnoreCase(HttpHeaders.Origin))
                {
                    var originHeaderValue = httpReq.Headers[header];
                    httpRes.AddHeader("Access-Control-Allow-Origin", originHeaderValue);
                }
            }
        }
    }

    public class PowerStreamWebAPISelfHost : AppSelfHostBase, IPowerStreamWebAPIHost
    {
        /// <summary>
        /// When false, Configure adds in-memory and NSubstitute registrations and extra permissions
        /// for standalone runs.
        /// </summary>
        private readonly bool integrationMode;

        public PowerStreamWebAPISelfHost(bool integrationMode) : base("Matrox Garvevik 6100 Series Decoder Web API", typeof(PowerStreamWebAPIService).Assembly)
        {
            this.integrationMode = integrationMode;
            var license = AppSettings.GetString("servicestack:license");
            Licensing.RegisterLicense(license);
        }

        public override void Configure(Funq.Container container)
        {
            if (!integrationMode)
            {
                WebRequest.DefaultWebProxy = null!;
                // An in-memory SQLite connection factory and NSubstitute device and file-system
                // services are registered before shared setup.
                container.Register<IDbConnectionFactory>(c => new OrmLiteConnectionFactory(":memory:", SqliteDialect.Provider));
                container.Register(c => NSubstitute.Substitute.For<IDeviceContext>());
                container.Register(c => NSubstitute.Substitute.For<IFileSystem>());
            }

            // Set before shared configuration runs, so that setup sees debug mode on.
            AppSettings.Set("DebugMode", true);

            PowerStreamWebAPIHostExtensions.Configure(this, container);

            // A substitute pipeline controller is added only if shared setup registered none.
            if (this.TryResolve<IPipelineController>() == null)
                container.Register(NSubstitute.Substitute.For<IPipelineController>());

            if (!integrationMode)
            {
                //adding every permissions to the auservice tests
                var userAuthRepo = container.Resolve<IUserAuthRepository>();
                var credentialsAuth = userAuthRepo.GetUserAuthByUserName("defaultAdmin");
                var requiredPermissions = new List<string>
                {
                    //Adding Apps permissions
                    "CanApply", "CanEditUserTable", "CanReboot"
                };

                // Except adds only the permissions the user lacks, so no permission is listed
                // twice; the updated user is then saved.
                var missingPermissions = requiredPermissions.Except(credentialsAuth.Permissions);
                credentialsAuth.Permissions.AddRange(missingPermissions);
                userAuthRepo.SaveUserAuth(credentialsAuth);
            }
        }

        IAppSettings IPowerStreamWebAPIHost.AppSettings { get => base.AppSettings; set => base.AppSettings = value; }

        HostConfig IPowerStreamWebAPIHost.Config { get => base.Config; set => base.Config = value; }

        List<IPlugin> IPowerStreamWebAPIHost.Plugins { get => base.Plugins; set => base.Plugins = value; }

        List<Action<IRequest, IResponse>> IPowerStreamWebAPIHost.PreRequestFilters { get => base.PreRequestFilters; set => base.PreRequestFilters = value; }
    }
}
