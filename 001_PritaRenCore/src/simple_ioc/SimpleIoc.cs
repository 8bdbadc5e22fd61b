using System;

namespace PritaRen.Core.simple_ioc
{
    /// <summary>
    /// Singleton shares one instance; Transient builds a new one for each resolve.
    /// </summary>
    public enum LifecycleScope
    {
        Singleton,
        Transient
    }

    public interface ISimpleIoc
    {
        /// <summary>
        /// The number of objects stored by the IoC container. Sum of all registration types.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Empty all registrations of the given type.
        /// </summary>
        void Clear<T> () where T : class;

        /// <summary>
        /// Returns true if there is a registration for the given type.
        /// </summary>
        bool IsRegistered(Type registeredType);

        /// <summary>
        /// Register a type and provide an object instance to use when injecting into dependents.  
        /// Use this when only one object should exist, such as lists or global settings.
        /// </summary>
        /// <typeparam name="I">The type to register. Usually, this will be an interface.</typeparam>
        /// <typeparam name="T">The concrete type of the object.</typeparam>
        /// <param name="value">The object that will be injected into needed contstructors.</param>
        void Register<I,T>(T value, LifecycleScope scope, bool forceReplace=true) where I : class where T : class;

        /// <summary>
        /// Register a type and provide a factory that will create objects when needed for injection.  
        /// </summary>
        /// <typeparam name="I">The type to register. Usually, this will be an interface.</typeparam>
        /// <typeparam name="T">The concrete type of the object.</typeparam>
        /// <param name="factory">Factory method that takes no args and returns an object.</param>
        void Register<I,T>(Func<T> factory, LifecycleScope scope, bool forceReplace=true) where I : class where T : class;
        /// <summary>
        /// Registers under a Type given at run time rather than a generic interface.
        /// </summary>
        void Register<T>(Type type, Func<T> factory, LifecycleScope scope, bool forceReplace=true) where T : class;

        /// <summary>
        /// Resolves the dependencies for a given type.
        /// </summary>
        T Resolve<T> () where T : class;
    }
}
