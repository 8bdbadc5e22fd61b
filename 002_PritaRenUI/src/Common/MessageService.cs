/*
 * Runs an in-process publish/subscribe keyed by the closed IListener<T> interface type.
 * AddListener stores one weak reference under each IListener<> the object implements, so
 * registration does not keep listeners alive. Publish finds the list for IListener<TMessage>,
 * posts each delivery to the current synchronization context (or a new default one), and prunes
 * references whose targets were collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PritaRen.Core.Services;
using System.Threading;

namespace PritaRen.UI.Common
{
    internal class MessageService : IMessageService
    {
        private Dictionary<Type, List<WeakReference>> eventListeners;

        public MessageService()
        {
            eventListeners = new Dictionary<Type, List<WeakReference>>();
        }

        public void AddListener (object listener) {
            lock (eventListeners) {
                // Only generic interfaces built from IListener<> count. Adding the same object
                // twice adds it twice, so it gets each message twice.
                var iListeners = listener.GetType().GetInterfaces ().Where (i =>  i.IsGenericType && 
                                i.GetGenericTypeDefinition() == typeof (IListener<>)); 

                var weakRef = new WeakReference (listener);

                foreach (var iListener in iListeners) {

                    var listeners = GetListeners (iListener);

                    listeners.Add (weakRef);
                }
            }
        }

        /// <summary>
        /// Callers must hold the eventListeners lock. The first lookup of a type creates and stores
        /// an empty list.
        /// </summary>
        List<WeakReference> GetListeners(Type listenerType){
            List<WeakReference> listeners;
            if (!eventListeners.TryGetValue (listenerType, out listeners)) {
                listeners = new List<WeakReference>();
                eventListeners.Add (listenerType, listeners);
            }
            return listeners;
        }

        public void Publish<TMessage>(TMessage eventToPublish) {

            List<WeakReference> listeners = null;
            var listenerType = typeof(IListener<>).MakeGenericType (typeof(TMessage));

            var listenerGarbage = new List<WeakReference> ();

            // The lock is held while the list is walked and pruned, so an AddListener on another
            // thread waits until this publish is done.
            lock (eventListeners) {
                listeners = GetListeners (listenerType);
                foreach (var wRef in listeners) {
                    // Taking a strong reference here keeps the listener alive until the posted
                    // callback runs.
                    var listener = (IListener<TMessage>)wRef.Target;
                    if(listener != null){

                        // With no current context, the default SynchronizationContext queues the
                        // callback on the thread pool.
                        var syncContext = SynchronizationContext.Current ?? new SynchronizationContext();
                        syncContext.Post (new SendOrPostCallback((s) => {
                            listener.MessageReceived (eventToPublish);
                        }), null);

                    } else {
                        listenerGarbage.Add (wRef);
                    }
                }

                if (listenerGarbage.Any ()) {
                    foreach (var wRef in listenerGarbage) {
                        listeners.Remove (wRef);
                    }
                }
            }
        }
    }
}
