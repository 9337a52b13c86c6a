// Stands in for the ServiceStack framework (not served): the host's settings (IAppSettings, the
// application configuration file's appSettings by default, HostConfig), the resolver the container
// is, the cache and session calls on the request, the schema interface of the repositories and the
// bare test host. Only the members the device code uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Funq;
using ServiceStack.Caching;
using ServiceStack.Configuration;
using ServiceStack.Text;
using ServiceStack.Web;

namespace ServiceStack.Configuration
{
    /// <summary>Resolves services, as the container does.</summary>
    public interface IResolver
    {
        T TryResolve<T>();
    }

    /// <summary>Named settings of the application.</summary>
    public interface IAppSettings
    {
        string GetString(string name);

        T Get<T>(string name, T defaultValue);

        void Set<T>(string name, T value);
    }

    /// <summary>
    /// Settings read from a source by name, with the values set in code taking precedence; values
    /// other than strings are read as JSV (ServiceStack.Text).
    /// </summary>
    public abstract class AppSettingsBase : IAppSettings
    {
        private readonly Dictionary<string, string> overrides = new Dictionary<string, string>();

        protected abstract string GetSourceString(string name);

        public virtual string GetString(string name)
        {
            lock (overrides)
            {
                string value;
                if (overrides.TryGetValue(name, out value))
                {
                    return value;
                }
            }
            return GetSourceString(name);
        }

        public virtual T Get<T>(string name, T defaultValue)
        {
            var value = GetString(name);
            if (value == null)
            {
                return defaultValue;
            }
            return typeof(T) == typeof(string) ? (T)(object)value : TypeSerializer.DeserializeFromString<T>(value);
        }

        public virtual void Set<T>(string name, T value)
        {
            lock (overrides)
            {
                overrides[name] = value is string text ? text : TypeSerializer.SerializeToString(value);
            }
        }
    }

    /// <summary>The appSettings of the application configuration file (&lt;program&gt;.config).</summary>
    public class AppSettings : AppSettingsBase
    {
        protected override string GetSourceString(string name)
        {
            return System.Configuration.ConfigurationManager.AppSettings[name];
        }
    }
}

namespace ServiceStack
{
    /// <summary>The settings of a host.</summary>
    public class HostConfig
    {
        /// <summary>Error answers carry the exception's stack trace.</summary>
        public bool DebugMode { get; set; }
    }

    public abstract partial class ServiceStackHost : IResolver
    {
        private IAppSettings appSettings;
        private HostConfig config;

        public IAppSettings AppSettings
        {
            get { return appSettings ?? (appSettings = new AppSettings()); }
            set { appSettings = value; }
        }

        public HostConfig Config
        {
            get { return config ?? (config = new HostConfig()); }
            set { config = value; }
        }

        public void SetConfig(HostConfig config)
        {
            Config = config;
        }
    }

    /// <summary>A repository that creates its own tables.</summary>
    public interface IRequiresSchema
    {
        void InitSchema();
    }

    /// <summary>The session keys of the cache.</summary>
    public static class SessionFeature
    {
        public static string GetSessionKey(string sessionId)
        {
            return SessionExtensions.GetSessionKey(sessionId);
        }
    }

    public static class CacheExtensions
    {
        /// <summary>The cache of the request's host.</summary>
        public static MemoryCacheClient GetMemoryCacheClient(this IRequest request)
        {
            return request.TryResolve<ICacheClient>() as MemoryCacheClient;
        }
    }
}

namespace ServiceStack.Testing
{
    /// <summary>A host that serves nothing by itself: its container and the services of the given assemblies.</summary>
    public class BasicAppHost : ServiceStackHost
    {
        public BasicAppHost(params Assembly[] assembliesWithServices)
            : base(typeof(BasicAppHost).Name, assembliesWithServices)
        {
        }

        public Action<Container> ConfigureContainer { get; set; }

        public override void Configure(Container container)
        {
            ConfigureContainer?.Invoke(container);
        }
    }
}
