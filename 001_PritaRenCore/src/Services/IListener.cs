/*
 * Generic receiver contract: implementers receive a message of type T through MessageReceived.
 */
namespace PritaRen.Core.Services
{
    public interface IListener<T>
    {
        void MessageReceived(T theEvent);
    }
}
