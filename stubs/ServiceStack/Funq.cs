// Stands in for the ServiceStack framework (not served): Funq, its IoC container. Only the members
// the device code uses. One instance per registered type, made on first use (unless registered
// with ReuseScope.None), then given to the registration's initializer; the container resolves
// itself. Auto-wired types are made with their largest constructor whose parameters the container
// resolves, then their settable properties are filled from it, as the services' are.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ServiceStack.Configuration;

namespace Funq
{
    /// <summary>How long an instance is kept: by the container, or not at all (a new one each time).</summary>
    public enum ReuseScope
    {
        Hierarchy,
        Container,
        Request,
        None,
        Default = Container,
    }

    /// <summary>A registration, as Register returns it.</summary>
    public interface IRegistration<TService> : IInitializable<TService>
    {
        IRegistration<TService> ReusedWithin(ReuseScope scope);
    }

    /// <summary>A registration whose instances are given to an initializer once made.</summary>
    public interface IInitializable<TService>
    {
        IRegistration<TService> InitializedBy(Action<Container, TService> initializer);
    }

    /// <summary>Holds the services of a host, one instance per type.</summary>
    public class Container : IResolver, IDisposable
    {
        private class Registration
        {
            public Func<Container, object> Factory;
            public ReuseScope Reuse = ReuseScope.Container;
            public Action<Container, object> Initializer;
        }

        private class Registration<TService> : IRegistration<TService>
        {
            private readonly Registration registration;

            public Registration(Registration registration)
            {
                this.registration = registration;
            }

            public IRegistration<TService> ReusedWithin(ReuseScope scope)
            {
                registration.Reuse = scope;
                return this;
            }

            public IRegistration<TService> InitializedBy(Action<Container, TService> initializer)
            {
                registration.Initializer = (c, instance) => initializer(c, (TService)instance);
                return this;
            }
        }

        private readonly object syncLock = new object();
        private readonly Dictionary<Type, Registration> factories = new Dictionary<Type, Registration>();
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public Container()
        {
            Register(this);
        }

        public void Register<TService>(TService instance)
        {
            lock (syncLock)
            {
                factories[typeof(TService)] = new Registration { Factory = c => instance };
                instances[typeof(TService)] = instance;
            }
        }

        public IRegistration<TService> Register<TService>(Func<Container, TService> factory)
        {
            return new Registration<TService>(Register(typeof(TService), c => factory(c)));
        }

        private Registration Register(Type serviceType, Func<Container, object> factory)
        {
            var registration = new Registration { Factory = factory };
            lock (syncLock)
            {
                factories[serviceType] = registration;
                instances.Remove(serviceType);
            }
            return registration;
        }

        /// <summary>Registers T, made auto-wired, as TAs.</summary>
        public IRegistration<TAs> RegisterAs<T, TAs>() where T : TAs
        {
            return new Registration<TAs>(Register(typeof(TAs), c => c.CreateAutoWired(typeof(T))));
        }

        /// <summary>Registers the type, made auto-wired, as inFunqAsType.</summary>
        public void RegisterAutoWiredType(Type serviceType, Type inFunqAsType, ReuseScope scope = ReuseScope.None)
        {
            Register(inFunqAsType, c => c.CreateAutoWired(serviceType)).Reuse = scope;
        }

        /// <summary>Makes the type with its largest constructor that can be satisfied, then fills its properties.</summary>
        public object CreateAutoWired(Type type)
        {
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                var arguments = parameters.Select(p => TryResolve(p.ParameterType)).ToArray();
                if (arguments.Any(a => a == null))
                {
                    continue;
                }
                var instance = constructor.Invoke(arguments);
                AutoWire(instance);
                return instance;
            }
            throw new ResolutionException(type);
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
            Registration registration;
            lock (syncLock)
            {
                object instance;
                if (instances.TryGetValue(serviceType, out instance))
                {
                    return instance;
                }
                if (!factories.TryGetValue(serviceType, out registration))
                {
                    return null;
                }
            }

            var created = registration.Factory(this);
            if (registration.Reuse != ReuseScope.None)
            {
                lock (syncLock)
                {
                    object instance;
                    if (instances.TryGetValue(serviceType, out instance))
                    {
                        return instance;
                    }
                    instances[serviceType] = created;
                }
            }
            if (created != null)
            {
                registration.Initializer?.Invoke(this, created);
            }
            return created;
        }

        /// <summary>Sets the public properties with a setter (of any access) of an instance that the container can resolve.</summary>
        public void AutoWire(object instance)
        {
            foreach (var property in instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanWrite || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                var value = TryResolve(property.PropertyType);
                if (value != null)
                {
                    property.SetValue(instance, value, null);
                }
            }
        }

        /// <summary>Sets the properties of an instance from the given container.</summary>
        public void AutoWire(Container container, object instance)
        {
            container.AutoWire(instance);
        }

        public void Dispose()
        {
            List<object> owned;
            lock (syncLock)
            {
                owned = new List<object>(instances.Values.Where(i => i != this));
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
