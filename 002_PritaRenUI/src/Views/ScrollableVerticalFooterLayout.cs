/*
 * A vertical LinearLayout that inflates its own scaffold and then routes children. The scroll view
 * and two known footer views go into this layout directly. Every other child, such as views
 * declared inside it in XML, is added to the inner content layout instead. ScrollBy smooth-scrolls
 * the scroll view, which is looked up on first use.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Views
{
    public class ScrollableVerticalFooterLayout : LinearLayout
    {
        private LinearLayout _contentLayout;
        private ScrollView _scrollLayout;

        public ScrollableVerticalFooterLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // inflate and set orientation
            LayoutInflater.From(context).Inflate(Resource.Layout.scrollable_vertical_footer_layout, this);
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// The scaffold inflated in the constructor arrives through this override too, so its own
        /// ids must pass straight through. The content layout is looked up lazily because it exists
        /// only after that inflation.
        /// </summary>
        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            // the scroll layout and views in the footer
            if (child.Id == Resource.Id.scrollable_vertical_scroll_layout
                || child.Id == Resource.Id.device_information_footer
                || child.Id == Resource.Id.credits_footer)
            {
                base.AddView(child, index, @params);
                return;
            }

            // everything else adds in the middle scrollable layout
            _contentLayout = _contentLayout ?? FindViewById<LinearLayout>(Resource.Id.scrollable_vertical_content_layout);
            _contentLayout.AddView(child, index, @params);
        }

        public void ScrollBy(int dx, int dy)
        {
            _scrollLayout = _scrollLayout ?? FindViewById<ScrollView>(Resource.Id.scrollable_vertical_scroll_layout);
            _scrollLayout.SmoothScrollBy(dx, dy);
        }
    }
}
