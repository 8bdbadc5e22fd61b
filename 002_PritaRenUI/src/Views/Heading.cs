/*
 * A vertical LinearLayout that inflates a heading layout into itself and keeps the title TextView
 * found there. The title attribute given in XML is then written through Title, so the inflation
 * and lookup must run before GetAttributeValues.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Views
{
    public class Heading : LinearLayout
    {
        private TextView _textView;

        public Heading(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;

            View view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.heading_layout, this, true);
            _textView = view.FindViewById<TextView>(Resource.Id.heading_title);

            GetAttributeValues(context, attrs);
        }

        public string Title
        {
            get { return _textView.Text; }
            set { _textView.Text = value; }
        }

        private void GetAttributeValues(Context context, IAttributeSet attrs)
        {
            TypedArray attributeValues = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Heading, 0, 0);
            // If the title attribute is not set, GetString gives null and that value is assigned
            // as the title.
            Title = attributeValues.GetString(Resource.Styleable.Heading_title);

            //call recycle for some reason, crash if you don't
            attributeValues.Recycle();
        }
    }
}
