/*
 * Holds a mutable integer X and Y pair and raises PropertyChanged, naming the coordinate, whenever
 * either one takes a new value; assigning the current value raises nothing.
 */
using System;
using System.ComponentModel;

namespace PritaRen.Core.Models
{
    public class Point : INotifyPropertyChanged
    {
        private int _x;
        private int _y;

        public Point() { }
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X
        {
            get { return _x; }
            set
            {
                if (Equals(_x, value)) return;
                _x = value;
                OnPropertyChanged(nameof(X));
            }
        }

        public int Y
        {
            get { return _y; }
            set
            {
                if (Equals(_y, value)) return;
                _y = value;
                OnPropertyChanged(nameof(Y));
            }
        }
        

        /// <summary>
        /// The attribute applies to the event's delegate field, which keeps subscribers out of
        /// serialized data.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy stops a concurrent unsubscribe from nulling the delegate between the
            // check and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        
    }
}
