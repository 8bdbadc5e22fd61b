/*
 * Forwards change notices from objects held in a derived class's public properties as notices of
 * the holder itself, so one subscriber sees nested changes. The constructor hooks the instance's
 * own PropertyChanged and then reflects over every public property to wire its current value.
 * After that, each notice whose name matches a property rewires that property, unhooking the old
 * value and hooking the new one. Child notices are renamed with the property as prefix, and
 * collections are hooked both for membership changes and for changes inside each item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace PritaRen.Core.Models
{
    public abstract class PropertyChangedRepeater : INotifyPropertyChanged
    {
        private bool _ignoreCpUpdate;
        [JsonIgnore]
        public bool IgnoreCpUpdate
        {
            get
            {
                return _ignoreCpUpdate;
            }
            set
            {
                if (Equals(_ignoreCpUpdate, value)) return;
                _ignoreCpUpdate = value;
                OnPropertyChanged(nameof(IgnoreCpUpdate));
            }
        }

        /// <summary>
        /// This runs before a derived constructor body, so values assigned there are wired only if
        /// their setters raise a notice through OnPropertyChanged.
        /// </summary>
        public PropertyChangedRepeater()
        {
            PropertyChanged += HandlePropertyChanged;

            FindINotifyPropertyChildren();
        }

        private void FindINotifyPropertyChildren()
        {
            foreach (var prop in GetType().GetProperties())
            {
                WireUpINotifyPropertyChild(prop);
            }
        }

        protected virtual void HandlePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The flag is a plain bool, so there is nothing to wire for it.
            if (args.PropertyName == nameof(IgnoreCpUpdate)) return;
            
            // Forwarded names such as "Owner.Name" or "Items[]" match no property, so GetProperty
            // returns null and they pass through without rewiring.
            var prop = GetType().GetProperty(args.PropertyName);
            if (prop != null)
                WireUpINotifyPropertyChild(prop);
                
        }

        // One handler of each kind per property, kept so that it can be removed again, and the value
        // that each property was last wired to.
        private readonly Dictionary<string, PropertyChangedEventHandler> _propHandlers = new Dictionary<string, PropertyChangedEventHandler>();
        private readonly Dictionary<string, NotifyCollectionChangedEventHandler> _collHandlers = new Dictionary<string, NotifyCollectionChangedEventHandler>();
        private readonly Dictionary<string, object> _wiredValues = new Dictionary<string, object>();

        /// <summary>
        /// Child notices carry the property's own name so they can be prefixed. A collection is
        /// wired for both membership changes and changes inside its current items. A value that
        /// the property no longer holds is unwired.
        /// </summary>
        private void WireUpINotifyPropertyChild(PropertyInfo prop)
        {
            var propertyValue = prop.GetValue(this);
            PropertyChangedEventHandler propHandler;
            // One delegate is created per property and reused, because removing a subscription
            // needs the same delegate instance that was added.
            if (!_propHandlers.TryGetValue(prop.Name, out propHandler))
            {
                propHandler = new PropertyChangedEventHandler((s, e) =>
                {
                    HandleChildPropertyChanged(s, e, prop.Name);
                });
                _propHandlers[prop.Name] = propHandler;
            }

            object oldValue;
            // Unhooking happens only when the property now holds a different instance; reassigning
            // the same object keeps its subscriptions.
            if (_wiredValues.TryGetValue(prop.Name, out oldValue) && !ReferenceEquals(oldValue, propertyValue))
            {
                var oldCollection = oldValue as INotifyCollectionChanged;
                if (oldCollection != null)
                {
                    // This handler exists, since the old value was a collection when it was
                    // recorded and wiring created the handler then.
                    oldCollection.CollectionChanged -= _collHandlers[prop.Name];
                    UnwirePropChangedInCollection(propHandler, (ICollection)oldValue);
                }
                else if (oldValue is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)oldValue).PropertyChanged -= propHandler;
            }
            // Null is recorded too, so a later value that replaces it leaves nothing stale to
            // unhook.
            _wiredValues[prop.Name] = propertyValue;

            var collectionValue = propertyValue as INotifyCollectionChanged;
            if (collectionValue != null)
            {
                NotifyCollectionChangedEventHandler collHandler;
                if (!_collHandlers.TryGetValue(prop.Name, out collHandler))
                {
                    collHandler = new NotifyCollectionChangedEventHandler((s, e) =>
                    {
                        HandleCollectionChanged(s, e, prop.Name);
                    });
                    _collHandlers[prop.Name] = collHandler;
                }

                // Removing before adding keeps a single subscription when the same instance is
                // wired again; removing an absent delegate does nothing.
                collectionValue.CollectionChanged -= collHandler;
                collectionValue.CollectionChanged += collHandler;

                // Items already in the collection share the property's handler, so their notices
                // also arrive prefixed with the property name.
                WireUpPropChangedInCollection(propHandler, (ICollection)propertyValue);
            }
            else
            {
                var propNotifyValue = propertyValue as INotifyPropertyChanged;
                if (propNotifyValue != null)
                {
                    propNotifyValue.PropertyChanged -= propHandler;
                    propNotifyValue.PropertyChanged += propHandler;
                }
            }
        }

        private static void WireUpPropChangedInCollection(PropertyChangedEventHandler propHandler, ICollection propCollection)
        {
            foreach (var item in propCollection)
            {
                var propItem = item as INotifyPropertyChanged;
                if (propItem != null)
                {
                    propItem.PropertyChanged -= propHandler;
                    propItem.PropertyChanged += propHandler;
                }
            }
        }

        private static void UnwirePropChangedInCollection(PropertyChangedEventHandler propHandler, ICollection propCollection)
        {
            foreach (var item in propCollection)
            {
                var propItem = item as INotifyPropertyChanged;
                if (propItem != null)
                    propItem.PropertyChanged -= propHandler;
            }
        }

        /// <summary>
        /// Renames a child's notice with the holding property as prefix: property Owner whose value
        /// raises Name produces Owner.Name, and a nested repeater raising Address.City produces
        /// Owner.Address.City. The child stays the sender.
        /// </summary>
        protected virtual void HandleChildPropertyChanged(object s, PropertyChangedEventArgs e, string childPropertyName)
        {
            if (e.PropertyName == nameof(IgnoreCpUpdate)) return;
            var fullPropChangedName = childPropertyName + "." + e.PropertyName;
            PropertyChanged?.Invoke(s, new PropertyChangedEventArgs(fullPropChangedName));
        }

        protected virtual void HandleCollectionChanged(object s, NotifyCollectionChangedEventArgs e, string childPropertyName)
        {
            // Added or replacing items are hooked, removed or replaced ones unhooked.
            var propHandler = _propHandlers[childPropertyName];
            // Replace passes both tests, so its old items are unhooked and its new ones hooked;
            // other actions only raise the notice.
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                UnwirePropChangedInCollection(propHandler, e.OldItems);
            }
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                WireUpPropChangedInCollection(propHandler, e.NewItems);
            }

            // A membership change on property Items is reported as Items[].
            PropertyChanged?.Invoke(s, new PropertyChangedEventArgs(childPropertyName + "[]"));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling member's name when no argument is given, so a call
        /// from the Count setter raises Count.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(propertyName);
    }
}
