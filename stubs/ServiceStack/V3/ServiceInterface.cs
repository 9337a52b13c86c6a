// Stands in for the ServiceStack framework (not served), its v3 API: the service base, the guard
// attributes, ResponseStatus, the CORS namespace and the cache of namespaces
// ServiceStack.ServiceInterface(.ServiceModel/.Cors) and ServiceStack.CacheAccess(.Providers). They
// are the core's own (Service.cs, Auth.cs, ResponseStatus.cs, Caching.cs) under their v3 names; the
// v3 CorsFeature is the core's (Cors.cs). Only the members the device code uses.
using System.Runtime.Serialization;

namespace ServiceStack.ServiceInterface
{
    /// <summary>The usual base of a service.</summary>
    public abstract class Service : ServiceStack.Service
    {
    }

    /// <summary>Refuses a request without an authenticated session (401).</summary>
    public class AuthenticateAttribute : ServiceStack.AuthenticateAttribute
    {
    }

    /// <summary>Refuses a user without all the roles (403).</summary>
    public class RequiredRoleAttribute : ServiceStack.RequiredRoleAttribute
    {
        public RequiredRoleAttribute(params string[] roles)
            : base(roles)
        {
        }
    }
}

namespace ServiceStack.ServiceInterface.ServiceModel
{
    /// <summary>The error, if any, of a response.</summary>
    [DataContract]
    public class ResponseStatus : ServiceStack.ResponseStatus
    {
    }
}

namespace ServiceStack.ServiceInterface.Cors
{
    /// <summary>The v3 CORS feature is the core's ServiceStack.CorsFeature; this namespace holds nothing else the device code uses.</summary>
    internal static class CorsNamespace
    {
    }
}

namespace ServiceStack.CacheAccess
{
    /// <summary>A cache of values by key.</summary>
    public interface ICacheClient : ServiceStack.Caching.ICacheClient
    {
    }
}

namespace ServiceStack.CacheAccess.Providers
{
    /// <summary>A cache in this process's memory.</summary>
    public class MemoryCacheClient : ServiceStack.Caching.MemoryCacheClient, ICacheClient
    {
    }
}
