using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Adapters
{
    /// <summary>
    /// The macro keyboard's categories: one key per category name, tagged with that name, which the
    /// keyboard matches on a tap.
    /// </summary>
    public class GridViewAdapter : BaseAdapter<string>
    {
        private readonly Context _context;
        private readonly List<string> _keys;

        public GridViewAdapter(Context context, List<string> keys, Dictionary<string, Dictionary<string, string>> data)
        {
            _context = context;
            _keys = keys;
        }

        public override string this[int position] => _keys[position];

        public override int Count => _keys.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return new TextView(_context) { Text = _keys[position], Tag = _keys[position] };
        }
    }
}
