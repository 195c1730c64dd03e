using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Dependency container. Services are registered by type and created on first request through
    /// their longest public constructor, whose parameters are resolved from the container as well.
    /// Activated is raised once for every object the container creates, after it is stored, so
    /// handlers may already resolve it (and other services) again.
    /// </summary>
    public class ServiceManager : IServiceLocator
    {
        private class Registration
        {
            public Type Implementation;
            public bool Singleton;
            public object Instance;
            public bool HasInstance;
            public Type AliasOf;
        }

        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        // Singletons are shared per implementation type, whatever service type they were asked for.
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();

        public event Action<object> Activated;

        public void RegisterSingleton<TInterface, TImplementation>()
        {
            Register(typeof(TInterface), typeof(TImplementation), true);
        }

        public void RegisterPerRequest<TInterface, TImplementation>()
        {
            Register(typeof(TInterface), typeof(TImplementation), false);
        }

        /// <summary>
        /// Registers an existing object under T. The name only labels the entry; lookups are by type.
        /// </summary>
        public void RegisterInstance<T>(string name, T instance)
        {
            _registrations[typeof(T)] = new Registration { Instance = instance, HasInstance = true };
        }

        /// <summary>
        /// Makes TAlias resolve to whatever TTarget resolves to.
        /// </summary>
        public void RegisterAlias<TAlias, TTarget>()
        {
            _registrations[typeof(TAlias)] = new Registration { AliasOf = typeof(TTarget) };
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public object GetService(Type type)
        {
            Registration registration;
            if (!_registrations.TryGetValue(type, out registration))
            {
                throw new InvalidOperationException("No service registered for " + type.FullName);
            }

            if (registration.AliasOf != null)
            {
                return GetService(registration.AliasOf);
            }

            if (registration.HasInstance)
            {
                return registration.Instance;
            }

            if (!registration.Singleton)
            {
                return Create(registration.Implementation, false);
            }

            object instance;
            if (!_singletons.TryGetValue(registration.Implementation, out instance))
            {
                instance = Create(registration.Implementation, true);
            }
            return instance;
        }

        private void Register(Type service, Type implementation, bool singleton)
        {
            _registrations[service] = new Registration { Implementation = implementation, Singleton = singleton };
        }

        private object Create(Type implementation, bool singleton)
        {
            var constructor = implementation.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => GetService(p.ParameterType)).ToArray();
            var instance = constructor.Invoke(arguments);

            if (singleton)
            {
                _singletons[implementation] = instance;
            }

            var handler = Activated;
            if (handler != null)
            {
                handler(instance);
            }
            return instance;
        }
    }
}
