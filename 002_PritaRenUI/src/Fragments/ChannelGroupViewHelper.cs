/*
 * Base for channel group helpers: it stores the hosting fragment and range labels for subclasses,
 * then, while constructing, passes both to the ChannelProps view found in the inflated layout.
 */
using Android.Views;
using MvvmCross.Droid.FullFragging.Fragments;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    public class ChannelGroupViewHelper
    {
        public ChannelGroupViewHelper(MvxFragment view, View inflatedView, string[] rangeLabels)
        {
            View = view;
            RangeLabels = rangeLabels;
            WireUpChannelPropsTabs(inflatedView);
        }

        protected MvxFragment View { get; private set; }
        protected string[] RangeLabels { get; private set; }

        #region Channel Props View

        private void WireUpChannelPropsTabs(View view)
        {
            ChannelProps props = view.FindViewById<ChannelProps>(Resource.Id.channelPropsExpo);
            props.SetViewModel(View, RangeLabels);
        }

        #endregion Channel Props View
    }
}
