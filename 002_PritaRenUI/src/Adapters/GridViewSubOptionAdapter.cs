using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Adapters
{
    /// <summary>
    /// The macros of one keyboard category. Items are "option:category": a key shows the option and
    /// is tagged with the whole item, which the keyboard matches on a tap.
    /// </summary>
    public class GridViewSubOptionAdapter : BaseAdapter<string>
    {
        private readonly Context _context;
        private readonly List<string> _items;

        public GridViewSubOptionAdapter(Context context, List<string> items)
        {
            _context = context;
            _items = items;
        }

        public override string this[int position] => _items[position];

        public override int Count => _items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _items[position];
            return new TextView(_context) { Text = item.Substring(0, item.LastIndexOf(':')), Tag = item };
        }
    }
}
