// Stands in for the ServiceStack framework (not served): Funq, its IoC container. Only the members
// the device code uses. One instance per registered type, made on first use; the services' public
// properties are filled from it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Funq
{
    /// <summary>A registration, as Register returns it.</summary>
    public interface IRegistration<TService>
    {
    }

    /// <summary>Holds the services of a host, one instance per type.</summary>
    public class Container : IDisposable
    {
        private class Registration<TService> : IRegistration<TService>
        {
        }

        private readonly object syncLock = new object();
        private readonly Dictionary<Type, Func<Container, object>> factories = new Dictionary<Type, Func<Container, object>>();
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public void Register<TService>(TService instance)
        {
            lock (syncLock)
            {
                factories[typeof(TService)] = c => instance;
                instances[typeof(TService)] = instance;
            }
        }

        public IRegistration<TService> Register<TService>(Func<Container, TService> factory)
        {
            lock (syncLock)
            {
                factories[typeof(TService)] = c => factory(c);
                instances.Remove(typeof(TService));
            }
            return new Registration<TService>();
        }

        public bool Exists<TService>()
        {
            return Exists(typeof(TService));
        }

        public bool Exists(Type serviceType)
        {
            lock (syncLock)
            {
                return factories.ContainsKey(serviceType);
            }
        }

        public TService Resolve<TService>()
        {
            var instance = TryResolve(typeof(TService));
            if (instance == null)
            {
                throw new ResolutionException(typeof(TService));
            }
            return (TService)instance;
        }

        public TService TryResolve<TService>()
        {
            return (TService)(TryResolve(typeof(TService)) ?? default(TService));
        }

        public object TryResolve(Type serviceType)
        {
            Func<Container, object> factory;
            lock (syncLock)
            {
                object instance;
                if (instances.TryGetValue(serviceType, out instance))
                {
                    return instance;
                }
                if (!factories.TryGetValue(serviceType, out factory))
                {
                    return null;
                }
            }

            var created = factory(this);
            lock (syncLock)
            {
                object instance;
                if (instances.TryGetValue(serviceType, out instance))
                {
                    return instance;
                }
                instances[serviceType] = created;
            }
            return created;
        }

        /// <summary>Sets the public writable properties of an instance that the container can resolve.</summary>
        public void AutoWire(object instance)
        {
            foreach (var property in instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanWrite || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                var value = property.PropertyType == typeof(Container) ? this : TryResolve(property.PropertyType);
                if (value != null)
                {
                    property.SetValue(instance, value, null);
                }
            }
        }

        public void Dispose()
        {
            List<object> owned;
            lock (syncLock)
            {
                owned = new List<object>(instances.Values);
                instances.Clear();
            }
            foreach (var instance in owned)
            {
                (instance as IDisposable)?.Dispose();
            }
        }
    }

    /// <summary>Thrown when a service that is not registered is resolved.</summary>
    public class ResolutionException : Exception
    {
        public ResolutionException(Type missingServiceType)
            : base("Required dependency of type " + missingServiceType.FullName + " could not be resolved.")
        {
        }
    }
}
