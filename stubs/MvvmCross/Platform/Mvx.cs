// Stand-in for MvvmCross 5 (MvvmCross.Platform): the IoC container, written from the program's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform
{
    /// <summary>Static IoC container: singletons given as instances or built lazily, once, by a factory.</summary>
    public static class Mvx
    {
        private static readonly object Lock = new object();
        private static readonly Dictionary<Type, Func<object>> Factories = new Dictionary<Type, Func<object>>();
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (Lock) { Factories.Remove(typeof(T)); Instances[typeof(T)] = instance; }
        }

        public static void RegisterSingleton<T>(Func<T> factory) where T : class
        {
            RegisterSingleton(typeof(T), () => factory());
        }

        public static void RegisterSingleton(Type type, Func<object> factory)
        {
            lock (Lock) { Instances.Remove(type); Factories[type] = factory; }
        }

        public static bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public static bool CanResolve(Type type)
        {
            lock (Lock) { return Instances.ContainsKey(type) || Factories.ContainsKey(type); }
        }

        public static T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public static object Resolve(Type type)
        {
            Func<object> factory;
            lock (Lock)
            {
                if (Instances.TryGetValue(type, out var instance)) return instance;
                if (!Factories.TryGetValue(type, out factory))
                    throw new InvalidOperationException("Failed to resolve type " + type.FullName);
            }
            // built outside the lock: a factory may resolve other types, then kept once
            var created = factory();
            lock (Lock)
            {
                if (Instances.TryGetValue(type, out var other)) return other;
                Instances[type] = created;
                Factories.Remove(type);
                return created;
            }
        }

        /// <summary>Builds a type through its public constructor, resolving each parameter.</summary>
        public static object IocConstruct(Type type)
        {
            var ctor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        /// <summary>Forgets every registration (a fresh start of the program).</summary>
        public static void ClearAll()
        {
            lock (Lock) { Factories.Clear(); Instances.Clear(); }
        }
    }
}
