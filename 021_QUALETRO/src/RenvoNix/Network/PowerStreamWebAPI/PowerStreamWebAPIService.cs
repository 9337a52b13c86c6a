/*
 * Serves the device's HTTP endpoints for streams, reboot, log packages, debug control, device
 * context and settings, health status and user accounts. Device actions run shell scripts through
 * DeviceHelper or Process, while context and settings pass through the injected pipeline
 * controller, device context, network service and PowerStreamWebAPIContext. User endpoints read
 * and write UserAuth rows through the connection factory and IUserAuthRepository, check the
 * caller's session roles and permissions, and write audit entries. The user-table handlers clear
 * cached sessions and increment SettingsContext.UserAccountMark after changes. Applying settings
 * returns the context handler's output, and editing users returns the user list handler's output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Funq;
using log4net;
using ValvoRo.Utils;
using RenvoNix.Device;
using RenvoNix.Device.QUALETRO.Pipeline;
using RenvoNix.FileSystem.Settings;
using RenvoNix.Network.PowerStreamWebAPI.Interfaces;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Configuration;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using ServiceStack.Text;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.Extensions;
using QUALETRO.Types.Extensions;
using QUALETRO.WebServiceHost.Utils;
using QUALETRO.WebServiceModel;
using QUALETRO.WebServiceModel.Decoder;
using Utilities.Device;
using ContextRequest = QUALETRO.WebServiceModel.Decoder.ContextRequest;
using ContextResponse = QUALETRO.WebServiceModel.Decoder.ContextResponse;
using SetSettingsRequest = QUALETRO.WebServiceModel.Decoder.SetSettingsRequest;
using PipelineViolationsException = QUALETRO.Types.Decoder.PipelineViolationsException;


namespace RenvoNix.Network.PowerStreamWebAPI
{
	// ReSharper disable once ClassNeverInstantiated.Global
	// ReSharper disable once InconsistentNaming
	[CompressResponse]
	// ReSharper disable once UnusedMember.Global
	public class PowerStreamWebAPIService : Service
	{
		/// <summary>
		/// The pattern matches runs of characters other than letters, digits, underscore, space and
		/// hyphen. Replacing those runs with nothing leaves only the listed characters, so
		/// "lvl=3;x" becomes "lvl3x".
		/// </summary>
		private static readonly Regex AllowedDebugOptionCharsRegex = new Regex("[^A-Za-z0-9_ -]+");
		private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
		/// <summary>
		/// Audit entries go to a logger named AuditLogger, resolved against the entry assembly,
		/// which keeps them apart from the class logger above.
		/// </summary>
		private static readonly Log4NetExt LogAudit = new Log4NetExt(LogManager.GetLogger(Assembly.GetEntryAssembly(), "AuditLogger"));
		/// <summary>
		/// The exported types are read once, when the class is initialised. The filter to
		/// non-abstract IFetchHealthStatus implementers is deferred, so it runs again each time the
		/// health endpoint enumerates it.
		/// </summary>
		private static readonly IEnumerable<Type> ServicesTypes = Assembly.GetExecutingAssembly().GetExportedTypes()
																		  .Where(t => !t.IsAbstract && t.HasInterface(typeof(IFetchHealthStatus)));
		// ReSharper disable once UnusedMember.Global
		public IPipelineController PipelineInterface { get; set; }
		/// <summary>
		/// ServiceStack autowires these public settable properties from the Funq container when the
		/// service is created, and a property with no registration stays null. NetworkService is
		/// the only one the handlers below test for null.
		/// </summary>
		public IDeviceContext DeviceContext { get; set; }
		public PowerStreamWebAPIContext PowerStreamWebAPIContext { get; set; }
		public INetworkService NetworkService { get; set; }
		/// <summary>
		/// The health check uses this to resolve health-reporting services by type at request time.
		/// </summary>
		public Container Container { get; set; }
		public ISettingsContext SettingsContext { get; set; }
		public IPipelineController PipelineController { get; set; }
		[Authenticate]
		public GetActiveStreamsResponse Get(GetActiveStreamsRequest request)
		{
			// Each StreamInfo copies only the id, friendly name and URI of an active stream. An
			// empty stream set gives an empty array.
			var activeStreams = PipelineController.ActiveStreams;
			return new GetActiveStreamsResponse
			{
				Streams = activeStreams.Select(p => new GetActiveStreamsResponse.StreamInfo
				{
					StreamId = p.StreamId,
					FriendlyName = p.FriendlyName,
					Uri = p.Uri
				}).ToArray()
			};
		}

		[Authenticate]
		public GetActiveStreamPreviewResponse Get(GetActiveStreamPreviewRequest request)
		{
			// ToList takes one snapshot of the active streams, so the search runs over a fixed
			// list. StreamId must match exactly, and no match raises FileNotFoundException.
			var activeStreamsList = this.PipelineController.ActiveStreams.ToList();
			var stream = activeStreamsList.FirstOrDefault(p => p.StreamId == request.StreamId);
			if(stream is null)
			{
				throw new FileNotFoundException("no matching element");
			}

			// The lambda is passed to PowerStreamWebAPIContext together with the stream and the
			// client's LastKnownMark. It grabs a new preview and histogram whenever the context
			// invokes it.
			return this.PowerStreamWebAPIContext.StreamsPreviewsLookupAndFill(stream, request.LastKnownMark, () =>
			{
				// Each grab is tried separately, so a failed video preview does not stop the audio
				// histogram, and the other way round. Failures are gathered here and reported in
				// ResponseStatus instead of being thrown.
				var exceptions = new List<Exception>();

                // Assigning null to a Span<byte> gives an empty span. A failed grab therefore
                // becomes an empty byte array after ToArray below, not null.
                Span<byte> picturePreviewSpan = null;
                try
                {
                    picturePreviewSpan = stream.GrabPreview();
                }
                catch (Exception ex)
                {
                    exceptions.Add(new Exception("Could not generate video preview.", ex));
                }

                Span<byte> audioHistogramSpan = null;
                try
                {
                    audioHistogramSpan = stream.GrabAudioHistogram();
                }
                catch (Exception ex)
                {
                    exceptions.Add(new Exception("Could not generate audio histogram.", ex));
                }

                ResponseStatus status = null;

                // With one failure the message is "Partial request execution", because the other
                // of the two grabs succeeded. With two failures it is "Invalid request". Each
                // ResponseError holds the wrapper text ("Could not generate ...") in FieldName,
                // not the inner exception's message.
                if (exceptions.Count > 0)
                {
                    status = new ResponseStatus
                    {
                        ErrorCode = typeof(Exception).Name,
                        Message = exceptions.Count == 1 ? "Partial request execution" : "Invalid request",
                        Errors = exceptions.Select(p => new ResponseError
                        {
                            ErrorCode = typeof(Exception).Name,
                            FieldName = p.Message
                        }).ToList()
                    };
                }

                return new GetActiveStreamPreviewResponse
				{
                    PreviewPicture = picturePreviewSpan.ToArray(),
                    AudioHistogram = audioHistogramSpan.ToArray(),
                    ResponseStatus = status
                };
			});
		}

		[Authenticate]
		[RequiredPermission("CanReboot")]
		public Result Post(RebootRequest request)
		{
			// The session user name and remote IP go to both the normal log and the audit log
			// before anything is run.
			var remoteIp = Request.RemoteIp;
			var session = SessionAs<AuthUserSession>();
			Log.Info($"[Reboot] reboot requested by {session.UserName} {remoteIp}.");
			LogAudit.Info($"[Audit] Reboot requested by user '{session.UserName}' from {remoteIp}.");
			// sync is the standard Unix command that flushes file system buffers. It is started
			// before Reboot schedules the restart one second later.
			DeviceHelper.ExecuteProcess("sync", string.Empty, ProcessStartType.Launch);
            return Reboot();
		}

		[Authenticate]
		[RequiredPermission("CanApply")]
		public Result Delete(DeleteLogFilesRequest request)
		{
			var remoteIp = Request.RemoteIp;
			var session = SessionAs<AuthUserSession>();
			var fileToExecute = "/usr/local/bin/clean_logs.sh";
			string parameterToPass;
			// The two criteria map to the script arguments "delete_all" and "delete_expired". Any
			// other criteria value returns InvalidParameters without running the script.
			if(request.Criteria == LogDeletionCriteria.DeleteAllPackagesAndLogs)
			{
				LogAudit.Info($"[Audit] Logs Deletion requested by {session.UserName} from {remoteIp}.");
				parameterToPass = "delete_all";
			}
			else if(request.Criteria == LogDeletionCriteria.DeleteExpiredPackages)
			{
				LogAudit.Info($"[Audit] Expired Logs Deletion requested by {session.UserName} from {remoteIp}.");
				parameterToPass = "delete_expired";
			}
			else
			{
				return new Result(ResultValue.InvalidParameters, "DeleteLogFiles", "Invalid deletion type");
			}
			// The value returned by the script run is compared with zero. Nonzero gives
			// OperationFailed, and zero gives Success.
			var cleanupResult = DeviceHelper.ExecuteProcess(fileToExecute, parameterToPass, ProcessStartType.Wait);
			if(cleanupResult != 0)
			{
				return new Result(ResultValue.OperationFailed, "DeleteLogFiles", "Unable to delete log files and packages.");
			}
			return new Result(ResultValue.Success, "DeleteLogFiles");
		}

		[Authenticate]
		[RequiredPermission("CanApply")]
		public CreateLogPackageResponse Post(CreateLogPackageRequest request)
		{
			var remoteIp = Request.RemoteIp;
			var session = SessionAs<AuthUserSession>();
			var response = new CreateLogPackageResponse();
			// PackageType is tested as bit flags. A request with both Log and Audit set produces
			// two package entries, logs first and then audits. Only the audit package receives the
			// request's password.
			if((request.PackageType & LogFileType.Log) == LogFileType.Log)
			{
				LogAudit.Info($"[Audit] Logs Package Creation requested by {session.UserName} from {remoteIp}.");
				response.PackagesDetails.Add(GeneratePackageLogsFile("logs"));
			}
			if((request.PackageType & LogFileType.Audit) == LogFileType.Audit)
			{
				LogAudit.Info($"[Audit] Audits Package Creation requested by user '{session.UserName}' from {remoteIp}.");
				response.PackagesDetails.Add(GeneratePackageLogsFile("audits", request.PackagePassword));
			}
			// This check comes after the two branches, but when neither bit is set neither branch
			// ran, so nothing has been generated when it throws. Other bits in PackageType are
			// ignored once Log or Audit is present.
			if((request.PackageType & (LogFileType.Log | LogFileType.Audit)) == 0)
			{
				throw new Exception("Package creation:invalid log type specified: " + request.PackageType);
			}
			return response;
		}

		[Authenticate]
		[RequiredPermission("CanApply")]
		public ConfigureDebugControlResponse Post(ConfigureDebugControlRequest request)
		{
			try
			{
				// The response echoes the original ControlString, not the filtered arguments
				// actually passed to the script.
				var args = AllowedDebugOptionCharsRegex.Replace(request.ControlString, string.Empty);
				// The value returned by the script run is not examined. Success here means only
				// that no exception was thrown while running it.
				DeviceHelper.ExecuteProcess("/usr/local/bin/configdebug.sh", args, ProcessStartType.Wait);
				return new ConfigureDebugControlResponse
				{
					Result = new Result(ResultValue.Success, "Post", request.ControlString),
				};
			}
			catch(Exception e)
			{
				// Any exception becomes an OperationFailed result holding the full exception text,
				// so it does not propagate to ServiceStack's error handling.
				return new ConfigureDebugControlResponse
				{
					Result = new Result(ResultValue.OperationFailed, "Post", $"Failed processing {nameof(ConfigureDebugControlRequest)} with {nameof(ConfigureDebugControlRequest.ControlString)} = {request.ControlString} - exception: {e}")
				};
			}
		}

		/// <summary>
		/// Runs compress_logs.sh for one log type and turns the outcome into PackageDetails. On
		/// exit code zero, the script's standard output minus trailing newlines is taken as the
		/// file name under files/&lt;logType&gt; in the web root. For example, output "pkg.tgz\n"
		/// for "logs" is checked at /usr/share/apache2/htdocs/files/logs/pkg.tgz and returned as
		/// /files/logs/pkg.tgz with its size. Size and FilePath stay unset when the script fails or
		/// the file is absent.
		/// </summary>
		private static PackageDetails GeneratePackageLogsFile(string logType, string password = null)
		{
			var ret = new PackageDetails { LogType = logType };

			var returnCode = RunCompressLogs(logType, password, out var output);
			if (returnCode == 0)
			{
				ret.Result = new Result(ResultValue.Success, $"{logType} package creation");
				var fileName = output.TrimEnd('\n');
				var fullPath = Path.Combine("/usr/share/apache2/htdocs/files/", logType, fileName);
				var fileInfo = new FileInfo(fullPath);
				if (fileInfo.Exists)
				{
					ret.Size = fileInfo.Length;
					// Any logType other than "logs" gets the audits URL path. The two values
					// callers pass, "logs" and "audits", therefore map to /files/logs/ and
					// /files/audits/.
					if(logType == "logs")
					{
						ret.FilePath = Path.Combine("/files/logs/", fileName);
					}
					else
					{
						ret.FilePath = Path.Combine("/files/audits/", fileName);
					}
				}
				else
					ret.Result = new Result(ResultValue.OperationFailed, $"{logType} package creation", " generation succeded but file doesn't exist");
			}
			else
			{
				ret.Result = new Result(ResultValue.OperationFailed, nameof(GeneratePackageLogsFile), "Unable to create " + logType + " package.");
			}

			return ret;
		}

		/// <summary>
		/// Starts the script directly, without a shell, and captures its standard output.
		/// ArgumentList passes the log type, plus the password only when it is non-empty, as
		/// separate arguments. The script sees one or two arguments, and their contents are not
		/// re-split by shell parsing.
		/// </summary>
		private static int RunCompressLogs(string logType, string password, out string output)
		{
			output = string.Empty;
			try
			{
				var startInfo = new ProcessStartInfo("/usr/local/bin/compress_logs.sh")
				{
					UseShellExecute = false,
					RedirectStandardOutput = true
				};
				startInfo.ArgumentList.Add(logType);
				if(!string.IsNullOrEmpty(password))
				{
					startInfo.ArgumentList.Add(password);
				}
				using(var process = Process.Start(startInfo))
				{
					// Standard output is read to the end before WaitForExit. Waiting first could
					// block forever if the script filled the pipe buffer while nothing was reading
					// it.
					output = process.StandardOutput.ReadToEnd();
					process.WaitForExit();
					return process.ExitCode;
				}
			}
			catch(Exception ex)
			{
				// Any start or I/O failure, such as a missing script, is logged and reported as -1
				// with output left empty. The caller treats -1 like any other nonzero exit code.
				Log.Error($"Running compress_logs.sh for {logType} failed", ex);
				return -1;
			}
		}

		/// <summary>
		/// The reboot command goes on a thread-pool task that waits one second before launching it,
		/// so this method, and the HTTP response, return Success before the device goes down. The
		/// catch only sees exceptions thrown while scheduling the task; anything thrown by the
		/// delayed launch stays inside that task.
		/// </summary>
		private static Result Reboot()
		{
            try
            {
                Task.Run(async () =>
                {
                    await Task.Delay(1000).ConfigureAwait(false);
                    DeviceHelper.ExecuteProcess("/usr/local/bin/SolvitraReboot", string.Empty, ProcessStartType.Launch);
                });
            }
            catch (Exception ex)
            {
                Log.Error("[Reboot] reboot initialization failed. Reboot command processing threw an exception", ex);
                return new Result(ResultValue.OperationFailed, nameof(Reboot));
            }

            return new Result(ResultValue.Success, nameof(Reboot));
        }


		/// <summary>
		/// The Ethernet interface from the network service is set on the object returned by
		/// DeepCloneInferred, not on DeviceContext.Context itself. When NetworkService or its
		/// Settings is null, that EthernetInterface becomes null. PowerStreamWebAPIContext receives
		/// the factory and the request and returns the context placed in the response.
		/// </summary>
		public ContextResponse Get(ContextRequest request)
		{
			var ret = new ContextResponse()
			{
				Context = PowerStreamWebAPIContext.FillContextRequest(
					() =>
					{
						var context = this.DeviceContext.Context;
						var contextClone = context.DeepCloneInferred();
						var settings = NetworkService?.Settings;
						contextClone.Settings.EthernetInterface = settings?.EthernetInterface;
						return contextClone;
					}, request)
			};
			return ret;
		}

		public GetDefaultSettingsResponse Get(GetDefaultSettingsRequest request)
		{
			// The DHCP modes below are set on the object DeepClone returns, not on the network
			// service's settings. If NetworkService or Settings is null, or the clone is not an
			// EthernetInterface, the defaults carry no Ethernet interface.
			var ethernetInterface = this.NetworkService?.Settings?.EthernetInterface.DeepClone() as EthernetInterface;
			if(ethernetInterface != null)
			{
				// Each IP family enabled in IpConfig is reset to DHCP, and a family that is not
				// enabled keeps its current mode. With only IPv4 enabled, IPv4Mode becomes DHCP
				// and IPv6Mode is unchanged.
				if(ethernetInterface.IpConfig.HasFlag(IpConfig.IPv4)) 
				{
					ethernetInterface.IPv4Mode = IPv4Mode.DHCP;
				}

				if(ethernetInterface.IpConfig.HasFlag(IpConfig.IPv6))
				{
					ethernetInterface.IPv6Mode = IPv6Mode.DHCP;
				}
			}

			// Apart from the network part and the current friendly name, the defaults are fixed: a
			// newly built default pipeline, a new TimeSettings and the NoBoot power recovery
			// policy. Nothing is applied; the caller only receives these values.
			var settings = new QUALETRO.Types.Decoder.ContextDetails.Settings
			{
				Pipeline = DefaultPipelineBuilder.NewDefaultPipeline(),
				EthernetInterface = ethernetInterface,
				TimeSettings = new QUALETRO.Types.Decoder.ContextDetails.TimeSettings(),
				FriendlyName = DeviceContext.Settings.FriendlyName,
				PowerRecoveryPolicy = QUALETRO.Types.PowerRecoveryPolicy.NoBoot,
			};

			var response = new GetDefaultSettingsResponse()
			{
				Settings = settings
			};

			return response;
		}

		[Authenticate]
		[RequiredPermission("CanApply")]
		public SetSettingsResponse Put(SetSettingsRequest request)
		{
			// Failures from both settings updates are collected here, so one failing update does
			// not stop the other from running. ExecuteAction locks the list while adding to it.
			var exceptions = new List<Exception>();
			// Both update functions are async only in form. They await an already completed task,
			// so calling them below runs their assignments synchronously. An exception thrown
			// inside one is stored in its returned task rather than thrown at the call.
			async Task UpdateNetworkSettings()
			{
				// With no network service registered, the network part is skipped and only the
				// device context receives the settings.
				if (NetworkService != null)
				{
					NetworkService.Settings = request.Settings;
				}
				await Task.CompletedTask;
			}

			async Task UpdateDeviceContext()
			{
				DeviceContext.Settings = request.Settings;
				await Task.CompletedTask;
			}

			void ExecuteAction(Action action)
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					lock (exceptions)
					{
						exceptions.Add(ex);
					}
				}

			}

			async Task<SetSettingsResponse> ApplySettings()
			{
				// The pipeline is unfrozen so Prune can drop dangling modules, each logged at
				// debug level, and then validated. It is frozen again before any violation is
				// thrown, so after Validate returns it is frozen either way. This runs before
				// either update, so a pipeline with violations leaves network and device settings
				// untouched.
				void ValidatePipeline()
				{
					var pipeline = request.Settings.Pipeline;
					pipeline.UnfreezeFromSerialization();
					pipeline.Prune(p => { Log.Debug($"Dangling module {p.ModuleID} is pruned out from pipeline."); });
					var violations = pipeline.Validate();
					pipeline.FreezeForSerialization();
					if (violations.Count() > 0)
					{
						throw new PipelineViolationsException(violations);
					}
				}

				var response = new SetSettingsResponse();
				ValidatePipeline();
				// Both tasks are created, and so both updates run, before either is waited on.
				// Task.Wait rethrows a stored failure wrapped in an AggregateException, which
				// ExecuteAction records.
				var tasks = new List<Task> { UpdateNetworkSettings(), UpdateDeviceContext() };

				foreach (var t in tasks)
				{
					ExecuteAction(() => t.Wait());
				}

				// One failure is rethrown as recorded, which after Task.Wait is that
				// AggregateException. Two failures are combined into a new AggregateException. In
				// either case no context is returned.
				if (exceptions.Count == 1)
				{
					throw exceptions.First();
				}

				if (exceptions.Count > 1)
				{
					throw new AggregateException("Apply settings failed on a task", exceptions);
				}

				await Task.CompletedTask;
				// The returned context is built by the context GET handler above, after the
				// updates have run.
				var contextResponse = new ContextRequest();
				var context = this.Get(contextResponse);
				response.Context = context.Context;
				return response;
			}

			// .Result blocks until ApplySettings finishes. Its awaits are on completed tasks, so
			// it finishes synchronously, and any exception from it surfaces wrapped in an
			// AggregateException.
			return ApplySettings().Result;
		}

		[Authenticate]
		public GetHealthStatusResponse Get(GetHealthStatusRequest request)
		{
			// status starts true and is AND-ed on each Update call, so one unresolved service
			// makes the whole report unhealthy. messages gets one line per unresolved service.
			var status = true;
			var messages = new List<string>();
			void Update(bool _status, string message)
			{
				status &= _status;
				messages.Add(message);
			}

			var assembly = Assembly.GetExecutingAssembly();
			var services = ServicesTypes
				.Select(type =>
                {
					// A service is first resolved by its concrete type. If that fails, each
					// non-generic interface it implements that is declared in this assembly is
					// tried. Only an instance whose runtime type is exactly the service type is
					// kept, so an interface registered to another implementation does not count
					// for this type.
					var instance = Container.TryResolve(type) as IFetchHealthStatus;
					if(instance == null)
					{
						var promiseTypes = type.GetInterfaces().Where(i => !i.IsGenericType).Where(i => i.Assembly == assembly);
						instance = promiseTypes.Select(i => Container.TryResolve(i) as IFetchHealthStatus).Where(p => p != null).Where(p => p.GetType() == type).FirstOrDefault();
                    }
					// Types that still cannot be resolved are reported in messages and dropped
					// from the list, so they add no HealthStatus entry.
					if(instance == null)
					{
						Update(false, $"Could not resolve instance of service : {type.FullName}.");
                    }
					return instance;
                })
                .Where(i => i != null)
                .ToList();

            // healthStatusCollection is a deferred query. HealthStatus is read once for IsHealthy
            // and again when the response's collection is enumerated. All returns true on an empty
            // set, so with no services IsHealthy depends only on status.
            var healthStatusCollection = services.Select(i => i.HealthStatus);
			return new GetHealthStatusResponse
			{
				IsHealthy = status && healthStatusCollection.All(st => st.IsHealthy),
				Messages = messages,
				HealthStatusCollection = healthStatusCollection.Select(p => p.DeepCloneInferred())
			};
		}

		public IDbConnectionFactory DbConnectionFactory { get; set; }

		[Authenticate]
		[RequiredPermission("CanEditUserTable")]
		public GetUsersResponse Get(GetUsers request)
		{
			// Lists every stored UserAuth. The admin flag tests the literal role "Admin", and each
			// stored permission string is converted to its UserPermissions value.
			var response = new GetUsersResponse();
            using(var db = DbConnectionFactory.OpenDbConnection())
            {
				var users = db.Select<UserAuth>();

				foreach (var u in users)
				{
					var user = new User
					{
						Name = u.UserName,
						IsAdmin = u.Roles.Contains("Admin"),
						IsDefaultAdmin = u.Roles.Contains("DefaultAdmin"),
						Permissions = u.Permissions.Select(p => UserPermissionsConverter.Convert(p)).ToList()
					};

					response.Users.Add(user);
				}
			}

			return response;
		}

		[Authenticate]
		public object Get(UserAccessRequest request)
		{
			// Reports the caller's own roles and permissions from the session, not from the
			// database. Permissions that convert to UserPermissions.Uninitialized are left out.
			// Each role is also written to the debug log on its own line.
			var session = SessionAs<AuthUserSession>();
			Log.Debug($"User {session.UserAuthName} is authenticated = {session.IsAuthenticated}.");
			foreach(var r in session.Roles)
			{
				Log.Debug($"Role = {r}.");
			}
			var response = new UserAccessResponse
			{
				IsAdmin = session.Roles.Contains(RoleNames.Admin),
				IsDefaultAdmin = session.Roles.Contains("DefaultAdmin"),
				Permissions = session.Permissions.Select(p => UserPermissionsConverter.Convert(p)).Where(p => p != UserPermissions.Uninitialized).ToList()
			};

			return response;
		}

		[Authenticate]
		[RequiredRole("DefaultAdmin")]
		public object Put(FirstAdminUserRequest request)
		{
			// Only a caller with the DefaultAdmin role gets here. AddUser creates an admin with
			// all three permissions. Only if that result succeeded and the repository then finds
			// the user by name is the default admin account removed. Every cached session is then
			// cleared, so everyone, the caller included, must log in again.
			var session = SessionAs<AuthUserSession>();
			LogAudit.Info($"[Audit] Creation of first actual admin '{request.UserName}' was requested by {GetRequesterInfo()}.");
			var permissions = new[]
			{
				"CanApply",
				"CanEditUserTable",
				"CanReboot"
			};
			var roles = new[]
			{
				RoleNames.Admin
			};
			var aggregateResult = new List<Result>();
			var newAdminCreated = false;
			aggregateResult.Add(AddUser(request.UserName, request.Password, permissions, roles));

			var repo = TryResolve<IUserAuthRepository>();
			var adminAccountResult = repo.GetUserAuthByUserName(request.UserName);
			newAdminCreated = adminAccountResult != null && aggregateResult[0].IsSuccess;
			if(newAdminCreated)
			{

				using(DbConnectionFactory.OpenDbConnection())
				{
					// The default account is matched by the exact user name "defaultAdmin". The
					// follow-up select only decides whether the removal is written to the audit
					// log.
					Db.Delete<UserAuth>(u => u.UserName == "defaultAdmin");
					var updatedUsers = Db.Select<UserAuth>(u => u.UserName == "defaultAdmin");
					if(updatedUsers?.Count == 0)
					{
						LogAudit.Info("[Audit] Default admin was deleted.");
					}
				}

				ClearSessions();
				this.SettingsContext.UserAccountMark++;
			}

			return new AggregateResult(aggregateResult);
		}

		[Authenticate]
		[RequiredPermission("CanEditUserTable")]
		public object Put(SetUsersRequest request)
		{
			var aggregateResult = new List<Result>();
			var response = new SetUsersResponse();
			var usersToDelete = new List<string>();
			var usersToSetup = request.Users;
			var newAdminCreated = false;

            // At least one requested user must be flagged IsAdmin. Otherwise OperationInvalid is
            // returned before any stored user is touched. newAdminCreated is reused as that flag.
            foreach (var u in usersToSetup)
            {
                if (u.User.IsAdmin)
                {
                    newAdminCreated = true;
                }
            }

            if(!newAdminCreated)
            {
                response.Result = new AggregateResult(ResultValue.OperationInvalid, "PUT_SetUsersRequest", "At least one user need to be an Admin.");

                return response;
            }

            using (DbConnectionFactory.OpenDbConnection())
			{
				// Every stored user whose name matches no requested name, compared
				// case-insensitively, goes through DeleteUser, whose admin and last-admin checks
				// still apply. Each outcome joins the aggregate. Deletions run before any
				// requested user is added, so IsLastAdmin counts only admins already stored.
				var users = Db.Select<UserAuth>();
				foreach(var u in users)
				{
					// Example: stored alice and bob with a request for Alice and carol: bob is
					// deleted, Alice is edited and carol is created.
					var existing = usersToSetup.Exists((user) => string.Equals(user.User.Name, u.UserName, StringComparison.OrdinalIgnoreCase));
					if(!existing)
					{
						// that user is not in the list of user to setup, it should be deleted later
						var r = DeleteUser(u);
						if(r.IsSuccess)
						{
							usersToDelete.Add(u.UserName);
						}

						aggregateResult.Add(r);
					}
				}
			}

			var repo = TryResolve<IUserAuthRepository>();
			// Existing names are edited. New names are created unless blank or equal, ignoring
			// case, to "defaultAdmin", which is reserved.
			foreach(var user in usersToSetup)
			{
				var setting = user.User;
				var loweredCaseUsername = setting.Name?.ToLowerInvariant();
				var userEntry = repo.GetUserAuthByUserName(setting.Name);
				if(userEntry != null)
				{
					aggregateResult.Add(EditUser(setting, user.Password, user.OverwritePassword));
				}
				else
				{
					if(string.IsNullOrWhiteSpace(setting?.Name))
					{
						aggregateResult.Add(new Result(ResultValue.NullParameter, "AddUser", "User name is null"));
					}
					else if(loweredCaseUsername == "defaultAdmin".ToLowerInvariant())
					{
						aggregateResult.Add(new Result(ResultValue.InvalidParameters, "AddUser", $"{setting.Name} User name is reserved"));
					}
					else
					{
						var permissions = user.User.Permissions.Select(p => UserPermissionsConverter.Convert(p));
						var roles = new List<string>();

						if(setting.IsAdmin)
						{
							roles.Add(RoleNames.Admin);
						}

						// The role added here is the lower-case "defaultAdmin", which AddUser
						// rejects, so a new user flagged IsDefaultAdmin is refused.
						if(setting.IsDefaultAdmin)
						{
							roles.Add("defaultAdmin");
						}

						aggregateResult.Add(AddUser(user.User.Name, user.Password, permissions, roles));
					}
				}
			}

			// Sessions are cleared and the mark incremented even when some individual results
			// failed.
			ClearSessions();
			SettingsContext.UserAccountMark++;
			response.Result = new AggregateResult(aggregateResult);
			try
			{
				// The returned Users list is refreshed through the GetUsers handler. If that
				// throws, the error is logged and the response keeps the Users it was created
				// with.
				var users = Get(new GetUsers());
				if(users != null)
				{
					response.Users = users.Users;
				}
			}
			catch(Exception ex)
			{
				Log.Error($"Get updated list of users failed", ex);
			}

			return response;
		}

		[Authenticate]
		public object Post(SetUserPasswordRequest request)
		{
			// Users that ADUtils judges to be domain users are refused first. Otherwise a caller
			// may set their own password, with names compared case-insensitively, or anyone's with
			// CanEditUserTable. The new password must pass Sv2CredentialValidation, and its
			// failure reason is appended to the message.
			if(ADUtils.IsDomainUser(request?.UserName))
			{
				return new Result(ResultValue.OperationInvalid, "Post_UpdateUserPasswordRequest", "Cannot change the password of domain users.");
			}
			var session = SessionAs<AuthUserSession>();
			if(string.Equals(session.UserName, request.UserName, StringComparison.OrdinalIgnoreCase)
				|| session.Permissions.Contains("CanEditUserTable"))
			{
				var otherAccount = !string.Equals(session.UserName, request.UserName, StringComparison.OrdinalIgnoreCase);
				var pwValidityResult = Sv2CredentialValidation.ValidatePassword(request.UserName, request.Password);
				if(pwValidityResult != CredentialValidity.NoError)
				{
					return new Result(ResultValue.OperationInvalid, "Post_SetUserPasswordRequest", $"Password is not valid. {pwValidityResult}");
				}
				var repo = TryResolve<IUserAuthRepository>();
				var userAuth = repo.GetUserAuthByUserName(request.UserName);
				if(userAuth != null)
				{
					// The DefaultAdmin account's password is never changed here. Another admin's
					// password can only be changed by a caller with the Admin role.
					if(userAuth.Roles.Contains("DefaultAdmin"))
					{
						return new Result(ResultValue.OperationInvalid, "Post_SetUserPasswordRequest", "Cannot change the password of the default Admin.");
					}

					if(otherAccount && userAuth.Roles.Contains(RoleNames.Admin))
					{
						if(!session.Roles.Contains(RoleNames.Admin)) 
						{
							return new Result(ResultValue.OperationInvalid, "Post_SetUserPasswordRequest", "Non admin user tried to overwrite the password of an admin.");
						}
					}

					// user1 is a second fetch of the same entry, so the update carries no field
					// changes other than the password. Every cached session is cleared afterwards.
					var user1 = repo.GetUserAuthByUserName(request.UserName);
					LogAudit.Info($"[Audit] Password of user '{user1.UserName}' was reset by '{session.UserName}' from {Request.RemoteIp}.");
					repo.UpdateUserAuth(userAuth, user1, request.Password);
					ClearSessions();
					this.SettingsContext.UserAccountMark++;
				}
				else
				{
					return new Result(ResultValue.LookupFailed, "Post_SetUserPasswordRequest", $"User {request.UserName} not found.");
				}
			}
			else
			{
				return new Result(ResultValue.OperationFailed, "Post_SetUserPasswordRequest", "User cannot change the password.");
			}

			return new Result(ResultValue.Success, "Post_SetUserPasswordRequest");
		}

		/// <summary>
		/// Creates an account after refusing, in order: an existing name, the "defaultAdmin" role,
		/// and the Admin role unless all three permissions are present and the caller holds Admin
		/// or DefaultAdmin. Domain users get "." as password and their name as Email. Creations and
		/// most refusals go to the audit log.
		/// </summary>
		private Result AddUser(string username, string password, IEnumerable<string> permissions, IEnumerable<string> roles)
		{
			var session = SessionAs<AuthUserSession>();
			var repo = TryResolve<IUserAuthRepository>();
			var userEntry = repo.GetUserAuthByUserName(username);
			string emailData = null;
			// Active Directory User setup
			if(ADUtils.IsDomainUser(username))
			{
				password = ".";
				emailData = username; 
			}

			if(userEntry == null)
			{
				var user = new UserAuth { UserName = username, Email = emailData, Permissions = permissions.ToList(), Roles = roles.ToList() };
				if(roles.Contains("defaultAdmin"))
				{
					LogAudit.Error($"[Audit] Creation of user '{username}' was refused to {GetRequesterInfo()} because of invalid role (defaultAdmin).");
					return new Result(ResultValue.OperationFailed, nameof(AddUser), "Default admin cannot be defined.");
				}

				if(roles.Contains(RoleNames.Admin))
				{
					if(!permissions.Contains("CanApply")
					|| !permissions.Contains("CanEditUserTable")
					|| !permissions.Contains("CanReboot"))
					{
						return new Result(ResultValue.OperationFailed, nameof(AddUser), "Admin must have all permissions.");
					}

					if(session.Roles.Contains(RoleNames.Admin) || session.Roles.Contains("DefaultAdmin"))
					{
						user.Roles.AddIfNotExists(RoleNames.Admin);
					}
					else
					{
						LogAudit.Error($"[Audit] Creation of user '{username}' was refused to {GetRequesterInfo()} because the operation requires administrative rights.");
						return new Result(ResultValue.OperationFailed, nameof(AddUser), "Non admin user try to add admin user.");
					}
				}

				try
				{
					var loggingInfo = new StringBuilder("The roles of the user are : ");
					loggingInfo.Append(string.Join(", ", user.Roles));
					LogAudit.Info($"[Audit] Creation of user '{username}' was requested by {GetRequesterInfo()}. {loggingInfo}");
					userEntry = repo.CreateUserAuth(user, password);
					// A null return from CreateUserAuth is treated as failure and audited.
					if(userEntry == null)
					{
						LogAudit.Error($"[Audit] user '{username}' creation requested by {GetRequesterInfo()} failed");
						return new Result(ResultValue.OperationFailed, nameof(AddUser), "user couldn't be created.");
					}
					LogAudit.Info($"[Audit] user '{username}' was successfully created by {GetRequesterInfo()}. {loggingInfo}");
					this.SettingsContext.UserAccountMark++;
				}
				catch(ArgumentNullException)
				{
					// ArgumentNullException derives from ArgumentException, so its catch must come
					// first to map null names or passwords to NullParameter. Other argument errors
					// from the repository become LookupFailed with the full exception text.
					Log.Error("Adding user failed: User name or password is null");
					LogAudit.Error($"[Audit] user '{username}' creation requested by {GetRequesterInfo()} failed: User name or password is null");
					return new Result(ResultValue.NullParameter, nameof(AddUser), "User name or password is null");
				}
				catch(ArgumentException ex)
				{
					Log.Error($"Adding user failed", ex);
					LogAudit.Error($"[Audit] user '{username}' creation requested by {GetRequesterInfo()} failed", ex);
					return new Result(ResultValue.LookupFailed, nameof(AddUser), $"{username}: {ex.ToString()}");
				}
			}
			else
			{
				var message = $"Creation of user '{username}' was refused to {GetRequesterInfo()} because an entry with this name already exists in the user list.";
				LogAudit.Error($"[Audit] {message}");
				return new Result(ResultValue.OperationFailed, nameof(AddUser), message);
			}

			return new Result(ResultValue.Success, nameof(AddUser));
		}

		/// <summary>
		/// Finds the stored user whose name matches case-insensitively and passes it to the
		/// UserAuth overload. If no name matches, the loop ends and InternalNullData is returned.
		/// </summary>
		private Result DeleteUser(string username)
		{
			using(DbConnectionFactory.OpenDbConnection())
			{
				var users = Db.Select<UserAuth>();
				foreach(var u in users)
				{
					if(string.Equals(u.UserName, username, StringComparison.OrdinalIgnoreCase))
					{
						if(u == null)
						{
							return new Result(ResultValue.LookupFailed, nameof(DeleteUser), $"User {username} to delete not found.");
						}
						return DeleteUser(u);
					}
				}
			}

			return new Result(ResultValue.InternalNullData, nameof(DeleteUser), "Failed to open the user database");
		}

		/// <summary>
		/// Admin accounts can be deleted only by a caller with the Admin role; DefaultAdmin alone
		/// is not enough here. They are never deleted when IsLastAdmin reports the target as the
		/// only admin. Other accounts are deleted with no further role check. A successful deletion
		/// is audited and increments UserAccountMark.
		/// </summary>
		private Result DeleteUser(UserAuth userToDelete)
		{
			if(userToDelete == null)
			{
				LogAudit.Error($"[Audit] DeleteUser of user requested by {GetRequesterInfo()} failed");
				return new Result(ResultValue.NullParameter, nameof(DeleteUser), "UserAuth to delete is null.");
			}
			var session = SessionAs<AuthUserSession>();

			using(DbConnectionFactory.OpenDbConnection())
			{
				if(userToDelete.Roles.Contains(RoleNames.Admin))
				{
					if(session.Roles.Contains(RoleNames.Admin))
					{
						if(IsLastAdmin(userToDelete.UserName))
						{
							LogAudit.Error($"[Audit] DeleteUser of user '{userToDelete.UserName}' was refused to {GetRequesterInfo()} because deletion of the last admin is forbidden.");
							return new Result(ResultValue.OperationInvalid, nameof(DeleteUser), $"Try to delete the last admin.");
						}
					}
					else
					{
						LogAudit.Error($"[Audit] DeleteUser of user '{userToDelete.UserName}' was refused to '{GetRequesterInfo()} because the operation requires administrative rights.");
						return new Result(ResultValue.OperationInvalid, nameof(DeleteUser), "Non admin user try to remove admin user.");
					}
				}

				Db.Delete(userToDelete);
				LogAudit.Info($"[Audit] Deletion of user '{userToDelete.UserName}' was performed as requested by {GetRequesterInfo()}.");
				this.SettingsContext.UserAccountMark++;
				return new Result(ResultValue.Success, nameof(DeleteUser));
			}
		}

		private Result EditUser(User user, string password, bool overwritePassword)
		{
			var repo = TryResolve<IUserAuthRepository>();
			var session = SessionAs<AuthUserSession>();
			var userAuth = repo.GetUserAuthByUserName(user.Name);
			// Domain users always get "." as the stored password, whatever was requested.
			if (ADUtils.IsDomainUser(user.Name))
            {
				password = ".";
			}
			
			if(userAuth != null)
			{
				// updatedUser and userAuth are the same object, so role and permission edits
				// change the loaded entry in place. Nothing is persisted until UpdateUserAuth or
				// SaveUserAuth, so any early return leaves the stored user unchanged.
				var updatedUser = userAuth;
				var changeApplied = false;
				// add or remove the admin role
				if(updatedUser.Roles.Contains(RoleNames.Admin))
				{
					if(!user.IsAdmin)
					{
						// Adding or removing the Admin role needs a caller with Admin or
						// DefaultAdmin.
						if(session.Roles.Contains(RoleNames.Admin) || session.Roles.Contains("DefaultAdmin"))
						{
							updatedUser.Roles.Remove(RoleNames.Admin);
							LogAudit.Info($"[Audit] Admin role was removed from user '{updatedUser.UserName}' by {GetRequesterInfo()}");
							changeApplied = true;
						}
						else
						{
							LogAudit.Error($"[Audit] EditUser of user '{updatedUser.UserName}' was refused to {GetRequesterInfo()} because the operation requires administrative rights.");
							return new Result(ResultValue.OperationInvalid, nameof(EditUser), "Non admin user tried to remove the admin role.");
						}
					}
				}
				else
				{
					if(user.IsAdmin)
					{
						if(session.Roles.Contains(RoleNames.Admin) || session.Roles.Contains("DefaultAdmin"))
						{
							updatedUser.Roles.Add(RoleNames.Admin);
							LogAudit.Info($"[Audit] Admin role was added to user '{updatedUser.UserName}' by {GetRequesterInfo()}");
							changeApplied = true;
						}
						else
						{
							LogAudit.Error($"[Audit] EditUser of user '{updatedUser.UserName}' was refused to {GetRequesterInfo()} because the operation requires administrative rights.");
							return new Result(ResultValue.OperationInvalid, nameof(EditUser), "Non admin user tried to add the admin role.");
						}
					}
				}

				// in one pass remove the permissions not in the resulting set
				//permissions to remove
				var permissionsToRemove = new List<string>();
				// Permissions are synchronised in two passes. Stored CanApply and CanReboot with
				// requested CanReboot and CanEditUserTable removes CanApply, adds CanEditUserTable
				// and sets changeApplied. Removals are collected first because a list cannot be
				// modified while it is enumerated.
				foreach(var p in updatedUser.Permissions)
				{
					var permission = UserPermissionsConverter.Convert(p);
					if(!user.Permissions.Contains(permission))
					{
						permissionsToRemove.Add(p);
					}
				}

				foreach(var p in permissionsToRemove)
				{
					if(updatedUser.Permissions.Contains(p))
					{
						updatedUser.Permissions.Remove(p);
						changeApplied = true;
					}
				}

				// in second pass add the not already existing permissions
				foreach(var p in user.Permissions)
				{
					var permission = UserPermissionsConverter.Convert(p);
					if(!updatedUser.Permissions.Contains(permission))
					{
						updatedUser.Permissions.Add(permission);
						changeApplied = true;
					}
				}

				// while admin, we must preserve all the permissions.
				if(updatedUser.Roles.Contains(RoleNames.Admin))
				{
					// This uses the role after the toggle above. Demoting a user lifts the
					// all-permissions rule, and promoting one enforces it.
					if(!user.Permissions.Contains(UserPermissions.CanApply)
						|| !user.Permissions.Contains(UserPermissions.CanEditUserTable)
						|| !user.Permissions.Contains(UserPermissions.CanReboot))
					{
						return new Result(ResultValue.OperationFailed, nameof(EditUser), "Admin must have all permissions.");
					}
				}

				var loggingInfo = new StringBuilder("The permissions of the user are : ");
				loggingInfo.Append(string.Join(", ", user.Permissions));
				if(overwritePassword)
				{
					// On a password overwrite, a caller without the Admin role cannot set the
					// password of a user requested as admin. UpdateUserAuth receives the edited
					// entry along with the new password, so role and permission changes go with
					// it.
					if(!session.Roles.Contains(RoleNames.Admin) && user.IsAdmin)
					{
						LogAudit.Error($"[Audit] EditUser of user '{updatedUser.UserName}' was refused to {GetRequesterInfo()} because the operation requires administrative rights.");
						return new Result(ResultValue.OperationFailed, nameof(EditUser), "Non admin user try to change the password of an admin user.");
					}

					repo.UpdateUserAuth(userAuth, updatedUser, password);
					LogAudit.Info($"[Audit] Password edition of user '{updatedUser.UserName}' was performed on behalf of {GetRequesterInfo()}.");
					this.SettingsContext.UserAccountMark++;
					return new Result(ResultValue.Success, nameof(EditUser));
				}
				else if(changeApplied)
				{
					repo.SaveUserAuth(updatedUser);
					LogAudit.Info($"[Audit] Roles edition of user '{updatedUser.UserName}' was performed on behalf of {GetRequesterInfo()}.");
					this.SettingsContext.UserAccountMark++;
					return new Result(ResultValue.Success, nameof(EditUser));
				}
				else
				{
					LogAudit.Info($"[Audit] Edition of user '{updatedUser.UserName}' requested by {GetRequesterInfo()} was not necessary.");
					return new Result(ResultValue.SuccessNoChange, nameof(EditUser));
				}
			}
			else
			{
				LogAudit.Error($"[Audit] EditUser of user '{user.Name}' was refused to {GetRequesterInfo()} because the user wasn't found.");
				return new Result(ResultValue.LookupFailed, nameof(EditUser), $"User {user.Name} to edit not found.");
			}
		}

		/// <summary>
		/// Counts every Admin-role user and matches the name case-insensitively. With stored admins
		/// root and ops, "ROOT" gives false; with root alone it gives true. A name without the
		/// Admin role always gives false.
		/// </summary>
		private bool IsLastAdmin(string username)
		{
			var lastAdmin = false;
			var adminCount = 0;
			using(DbConnectionFactory.OpenDbConnection())
			{
				var users = Db.Select<UserAuth>();
				foreach(var u in users)
				{
					if(u.Roles.Contains(RoleNames.Admin))
					{
						adminCount++;
						var name = u.UserName;
						if(string.Equals(u.UserName, username, StringComparison.OrdinalIgnoreCase))
						{
							lastAdmin = true;
						}
					}
				}
			}
			return (lastAdmin && (adminCount < 2));
		}

		private string GetRequesterInfo()
		{
			var session = SessionAs<AuthUserSession>();
			var sessionRequestUserName = session?.UserName;
			var requestRemoteIp = Request?.RemoteIp;
			// Gives the quoted session user name, then "from" and the remote IP, for audit lines.
			// Fixed placeholder text replaces either part when it is null or empty.
			return $"'{(string.IsNullOrEmpty(sessionRequestUserName) ? "unkown user" : sessionRequestUserName)}' from {(string.IsNullOrEmpty(requestRemoteIp) ? "unkown host" : requestRemoteIp)}";
		}

		private void ClearSessions()
		{
			// The caller's session is removed first. Then every key matching the session-key
			// pattern built from "*" is removed from the in-memory cache client, so all sessions
			// held there end and users must authenticate again.
			var removeSessionReq = Request;
			removeSessionReq.RemoveSession();
			var cacheReq = removeSessionReq.GetMemoryCacheClient();
			cacheReq.RemoveByPattern(SessionFeature.GetSessionKey("*"));
		}
    }
}
