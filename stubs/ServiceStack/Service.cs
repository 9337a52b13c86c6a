// Stands in for the ServiceStack framework (not served): the base of the services. The host makes
// one per request, fills its public properties from the container and gives it the request. Only
// the members the device code uses.
using System;
using System.Data;
using ServiceStack.Auth;
using ServiceStack.Data;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>Marks a service: its public Get/Post/Put/Delete/Patch/Any methods serve their request types.</summary>
    public interface IService
    {
    }

    /// <summary>A service or filter that is given the request.</summary>
    public interface IRequiresRequest
    {
        IRequest Request { get; set; }
    }

    /// <summary>The usual base of a service.</summary>
    public abstract class Service : IService, IRequiresRequest, IDisposable
    {
        private IDbConnection db;

        public IRequest Request { get; set; }

        public virtual IResponse Response
        {
            get { return Request?.Response; }
        }

        /// <summary>A connection of the registered IDbConnectionFactory, opened on first use and closed with the service.</summary>
        public virtual IDbConnection Db
        {
            get { return db ?? (db = TryResolve<IDbConnectionFactory>().OpenDbConnection()); }
        }

        public virtual T TryResolve<T>()
        {
            return Request.TryResolve<T>();
        }

        public virtual IAuthSession GetSession()
        {
            return Request.GetSession();
        }

        public virtual TUserSession SessionAs<TUserSession>()
        {
            var session = GetSession();
            return session is TUserSession ? (TUserSession)session : Activator.CreateInstance<TUserSession>();
        }

        public virtual void Dispose()
        {
            db?.Dispose();
        }
    }
}
