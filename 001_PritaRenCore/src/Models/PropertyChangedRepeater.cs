using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// Repeats change notices from child objects and collections as its own, under names like
    /// "Position.X" or "Laps[]".
    /// </summary>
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
        /// Hooks its own event first, so properties assigned after construction are wired when
        /// their change notice arrives.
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
            // This flag holds no child, so there is nothing to wire.
            if (args.PropertyName == nameof(IgnoreCpUpdate)) return;
            
            // Dotted or bracketed names that this class repeats find no property and return null,
            // so repeated notices wire nothing further.
            var prop = GetType().GetProperty(args.PropertyName);
            if (prop != null)
                WireUpINotifyPropertyChild(prop);
                
        }

        /// <summary>
        /// Child notices carry the property's own name so they can be prefixed. A collection is
        /// wired for both membership changes and changes inside its current items.
        /// </summary>
        private void WireUpINotifyPropertyChild(PropertyInfo prop)
        {
            var propertyValue = prop.GetValue(this);
            var propHandler = new PropertyChangedEventHandler((s, e) =>
            {
                HandleChildPropertyChanged(s, e, prop.Name);
            });

            var collectionValue = propertyValue as INotifyCollectionChanged;
            if (collectionValue != null)
            {
                var collHandler = new NotifyCollectionChangedEventHandler((s, e) =>
                {
                    HandleCollectionChanged(s, e, prop.Name);
                });

                collectionValue.CollectionChanged -= collHandler;
                collectionValue.CollectionChanged += collHandler;

                // The collection is cast to ICollection here, so a notifying collection must also
                // be one.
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

        /// <summary>
        /// Items that do not raise change notices are skipped.
        /// </summary>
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

        protected virtual void HandleChildPropertyChanged(object s, PropertyChangedEventArgs e, string childPropertyName)
        {
            // A child's flag change is not repeated upward.
            if (e.PropertyName == nameof(IgnoreCpUpdate)) return;
            var fullPropChangedName = childPropertyName + "." + e.PropertyName;
            // The sender stays the child object, not this instance.
            PropertyChanged?.Invoke(s, new PropertyChangedEventArgs(fullPropChangedName));
        }

        protected virtual void HandleCollectionChanged(object s, NotifyCollectionChangedEventArgs e, string childPropertyName)
        {
            // Only added or replacing items are hooked. Removed items keep their handlers.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                WireUpPropChangedInCollection((evS, evE) =>
                {
                    HandleChildPropertyChanged(evS, evE, childPropertyName); 
                }, e.NewItems);
            }

            // "[]" marks a change in membership rather than in one item's property.
            PropertyChanged?.Invoke(s, new PropertyChangedEventArgs(childPropertyName + "[]"));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(propertyName);
    }
}
