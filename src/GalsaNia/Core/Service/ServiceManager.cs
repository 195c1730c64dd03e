using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Dependency container. Services are registered by type and created on first request through
    /// their public constructor, whose parameters are resolved from the container as well.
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
        private readonly List<Type> _resolving = new List<Type>();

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
            if (!service.IsAssignableFrom(implementation))
            {
                throw new ArgumentException(implementation.FullName + " does not implement " + service.FullName);
            }
            _registrations[service] = new Registration { Implementation = implementation, Singleton = singleton };
        }

        private bool CanResolve(Type type)
        {
            return _registrations.ContainsKey(type);
        }

        private object Create(Type implementation, bool singleton)
        {
            if (_resolving.Contains(implementation))
            {
                throw new InvalidOperationException("Circular dependency: " +
                    string.Join(" -> ", _resolving.Concat(new[] { implementation }).Select(t => t.Name).ToArray()));
            }

            // The longest public constructor whose parameters are all registered; otherwise the
            // longest one, which then fails on the missing parameter.
            var constructors = implementation.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length).ToArray();
            if (constructors.Length == 0)
            {
                throw new InvalidOperationException(implementation.FullName + " has no public constructor");
            }
            var constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType))) ?? constructors[0];

            object instance;
            _resolving.Add(implementation);
            try
            {
                var arguments = constructor.GetParameters().Select(p => GetService(p.ParameterType)).ToArray();
                instance = constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                throw new InvalidOperationException("Creating " + implementation.FullName + " failed: " + e.InnerException.Message, e.InnerException);
            }
            finally
            {
                _resolving.Remove(implementation);
            }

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
