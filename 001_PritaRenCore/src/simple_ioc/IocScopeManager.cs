/*
 * Temporarily overrides an entry's factory: construction locks the entry and pushes the factory,
 * and Dispose pops it and releases the lock, so other threads wait until the scope ends.
 */
using System;
using System.Threading;

namespace PritaRen.Core.simple_ioc
{
    // Represents the lifetime manager for a particular Register Instance call
    internal class IocScopeManager : IDisposable
    {
        private readonly IocEntry _iocEntry;

        public IocScopeManager(IocEntry entry, object factory)
        {
            _iocEntry = entry;

            Monitor.Enter(_iocEntry);

            _iocEntry.Push(factory);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~IocScopeManager()
        {
            Dispose(false);
        }

        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _iocEntry.Pop();

                // Monitor.Exit must run on the thread that entered, so only an explicit Dispose
                // releases the lock, never the finalizer.
                Monitor.Exit(_iocEntry);
            }
        }
    }
}
