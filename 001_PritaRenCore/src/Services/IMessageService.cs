/*
 * Publish and subscribe contract; AddListener accepts any object, so the compiler does not require
 * an IListener<T> at registration.
 */
using System.Collections.Concurrent;

namespace PritaRen.Core.Services
{
    public interface IMessageService
    {
        void AddListener(object listener);
        void Publish<TMessage>(TMessage eventToPublish);
    }
}
