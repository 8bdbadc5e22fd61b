/*
 * Adapts file picker view models to Android list rows, wrapping each entry in a FilePickerItem
 * once, at construction. Rows come from their items rather than from recycled views.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Activities;

namespace PritaRen.UI.Adapters
{
    /// <summary>
    /// The file picker's rows: one FilePickerItem per entry, made once, so each row keeps its
    /// selection while the folder is shown.
    /// </summary>
    internal class FilePickerAdapter : BaseAdapter<FilePickerItem>
    {
        private readonly List<FilePickerItem> _items;

        public FilePickerAdapter(Activity context, List<FilePickerViewModel> entries)
        {
            _items = entries.Select(entry => new FilePickerItem(context, entry)).ToList();
        }

        internal IEnumerable<FilePickerItem> Items => _items;

        internal FilePickerItem GetFilePickerItem(int position)
        {
            // Out-of-range positions, such as -1, return null here, whereas the indexer throws.
            return position >= 0 && position < _items.Count ? _items[position] : null;
        }

        public override FilePickerItem this[int position] => _items[position];

        public override int Count => _items.Count;

        public override long GetItemId(int position)
        {
            // The position doubles as the id; it stays valid because the list never changes after
            // construction.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is ignored; each position always returns the view of its own item.
            return _items[position].GetView();
        }
    }
}
