// Stand-in for FreshMvvm's IOC container (the package is not served here): registered instances,
// and classes built through their largest constructor with its parameters resolved in turn.
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace FreshMvvm
{
    public static class FreshIOC
    {
        public static FreshIOCContainer Container { get; } = new FreshIOCContainer();
    }

    public class FreshIOCContainer
    {
        readonly ConcurrentDictionary<Type, object> _instances = new ConcurrentDictionary<Type, object>();

        public void Register<T>(T instance) where T : class => _instances[typeof(T)] = instance;

        public void Unregister<T>() => _instances.TryRemove(typeof(T), out _);

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (_instances.TryGetValue(type, out var instance))
                return instance;
            if (type.IsInterface || type.IsAbstract)
                throw new InvalidOperationException($"Nothing is registered for {type.FullName}.");
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
