/*
 * Holds a stack of factory delegates for one registration; the top factory is the active one, and
 * under Singleton scope the first value it produces is cached. Push and Pop swap the active
 * factory and clear the cache, so the next GetValue call runs the new top factory.
 */
using System;
using System.Collections.Generic;

namespace PritaRen.Core.simple_ioc
{
    // Represents an IoC entry in the service locator pool
    internal class IocEntry
    {
        private readonly Stack<object> _stack;

        object _singltonValue;

        public LifecycleScope Scope { get; private set; }

        public IocEntry(object factory, LifecycleScope scope = LifecycleScope.Singleton)
        {
            Scope = scope;
            _stack = new Stack<object>();
            _stack.Push(factory);
        }

        public T GetValue<T>()
        {
            // The cache test is a null check, so a singleton factory that returns null is invoked
            // again on every call.
            if (_singltonValue != null)
            {
                return (T)_singltonValue;
            }

            var returnValue = ((Func<T>)_stack.Peek()).Invoke();

            if (Scope == LifecycleScope.Singleton)
            {
                _singltonValue = returnValue;
            }

            return returnValue;
        }

        public object GetValue()
        {
            if (_singltonValue != null)
            {
                return _singltonValue;
            }

            Delegate? factoryDelegate = _stack.Peek() as Delegate;

            object? returnValue = factoryDelegate?.DynamicInvoke(Array.Empty<object>());

            if (Scope == LifecycleScope.Singleton)
            {
                _singltonValue = returnValue;
            }

            return returnValue;
        }

        public void Push(object factory)
        {
            _singltonValue = null;
            _stack.Push(factory);
        }

        public void Pop()
        {
            _singltonValue = null;
            _stack.Pop();
        }
    }
}
