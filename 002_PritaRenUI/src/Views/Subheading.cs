/*
 * A vertical LinearLayout that inflates the subheading layout, reads the title attribute into
 * Title, and copies it once into the layout's heading_title TextView. Title is a plain
 * auto-property, so setting it after construction does not change the shown text.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Views
{
    public class Subheading : LinearLayout
    {
        public string Title { get; set; }

        public Subheading(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;

            View view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.subheading_layout, this, true);
            // The attribute must be read before SetTitle, which copies Title as it stands at that
            // moment.
            GetAttributeValues(context, attrs);
            SetTitle(view);
        }

        private void GetAttributeValues(Context context, IAttributeSet attrs)
        {
            TypedArray attributeValues = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Subheading, 0, 0);
            Title = attributeValues.GetString(Resource.Styleable.Subheading_title);

            //call recycle for some reason, crash if you don't
            attributeValues.Recycle();
        }

        private void SetTitle(View view)
        {
            TextView titleText = view.FindViewById<TextView>(Resource.Id.heading_title);
            titleText.Text = Title;
        }
    }
}
