/*
 * Builds the curve-editing part of a channel group screen on top of the base helper. The
 * constructor fills a spinner with curve types and selects the view model's current type. It also
 * listens for spinner selections and reverse-switch clicks. Each change writes the type into the
 * view model and passes a visibility to each of the linear, expo and custom stubs, so only the
 * matching one is Visible. Expo and custom inputs are wired once, guarded by flags, because their
 * views are only looked up after a stub is shown. Picking a point on the custom graph relabels the
 * delete button and the X/Y sliders.
 */
using System;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.FullFragging.Fragments;
using PritaRen.Core;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    public class ChannelGroupCurveViewHelper : ChannelGroupViewHelper
    {
        /// <summary>
        /// Set once the custom inputs' handlers are attached, so showing the custom stub again does
        /// not add the same click and selection handlers twice.
        /// </summary>
        private bool _customCurveWiredUp;
        /// <summary>
        /// Set once the expo sliders are found and labelled; later shows of the expo stub skip that
        /// lookup.
        /// </summary>
        private bool _expoCurveWiredUp;
        private ServoCustomCurveGraph _customGraph;
        private Button _deleteCustomBtn;
        private Slider _rightExpoSlider;
        private Slider _leftExpoSlider;
        private Switch _reverseSw;

        public ChannelGroupCurveViewHelper(ChannelGroupCurvesViewModel viewModel, MvxFragment view, View inflatedView, string[] rangeLabels) : base(view, inflatedView, rangeLabels)
        {
            // Assigned before WireUpCurveType because that method reads
            // ViewModel.Values.CurveType; the base constructor has already stored View and
            // RangeLabels.
            ViewModel = viewModel;
            WireUpCurveType(inflatedView);
        }

        private ChannelGroupCurvesViewModel ViewModel { get; }

        #region Curve View

        private void WireUpCurveType(View view)
        {
            var curveType = view.FindViewById<Spinner>(Resource.Id.curveType);
            // A layout without the curveType spinner skips all curve wiring, the reverse switch
            // included.
            if (curveType == null)
            {
                return;
            }

            var adapter = ArrayAdapter.CreateFromResource(curveType.Context, Resource.Array.curve_types, Resource.Layout.shared_simple_spinner_item);
            adapter.SetDropDownViewResource(Resource.Layout.spinner_curve);
            curveType.Adapter = adapter;

            // The handler is attached before the initial selection, so any ItemSelected raised for
            // it also runs the visibility logic.
            curveType.ItemSelected += HandleSpinnerItemSelected;
            curveType.SetSelection((int)ViewModel.Values.CurveType);
            _reverseSw = view.FindViewById<Switch>(Resource.Id.reverseSw);
            // The click re-evaluates stub visibility against the fragment's root view, not the
            // inflatedView passed to the constructor.
            _reverseSw.Click += (s, e) =>
            {
                SetCurveInputsVisibility(View.View);
            };
        }

        private void HandleSpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The spinner position is cast straight to the enum, so the order of the curve_types
            // array must match the ECurveType values.
            ViewModel.Values.CurveType = (ECurveType)e.Position;
            SetCurveInputsVisibility(View.View);
        }

        /// <summary>
        /// Each stub is Visible only for its own type and Gone otherwise; for example, with
        /// CurveType Expo the linear and custom stubs are Gone and the expo stub is shown and
        /// wired.
        /// </summary>
        private void SetCurveInputsVisibility(View view)
        {
            var viewStub = view.FindViewById(Resource.Id.linearCurveInput);
            var visibility = ViewModel.Values.CurveType == ECurveType.Linear? ViewStates.Visible : ViewStates.Gone;
            viewStub.SetViewStubVisibilityAndInflate(View, visibility);

            viewStub = view.FindViewById(Resource.Id.expoCurveInput);
            visibility = ViewModel.Values.CurveType == ECurveType.Expo ? ViewStates.Visible : ViewStates.Gone;
            viewStub.SetViewStubVisibilityAndInflate(View, visibility);
            if (visibility == ViewStates.Visible)
            {
                WireUpExpoCurve();
            }

            viewStub = view.FindViewById(Resource.Id.customCurveInput);
            visibility = ViewModel.Values.CurveType == ECurveType.Custom ? ViewStates.Visible : ViewStates.Gone;
            viewStub.SetViewStubVisibilityAndInflate(View, visibility);
            if (visibility == ViewStates.Visible)
            {
                WireUpCustomCurve();
            }
        }

        private void WireUpExpoCurve()
        {
            if (_expoCurveWiredUp)
            {
                return;
            }
            // Needs at least three range labels: index 2 labels the right slider and index 0 the
            // left.
            _rightExpoSlider = View.View.FindViewById<Slider>(Resource.Id.rightExpoInput);
            _rightExpoSlider.Label = RangeLabels[2];
            _leftExpoSlider = View.View.FindViewById<Slider>(Resource.Id.leftExpoInput);
            _leftExpoSlider.Label = RangeLabels[0];
            _expoCurveWiredUp = true;
        }

        private void WireUpCustomCurve()
        {
            // Runs before the flag check, so the tab labels are re-applied every time the custom
            // stub is shown.
            SetTabLabels();
            if (_customCurveWiredUp)
            {
                return;
            }
            _deleteCustomBtn = View.View.FindViewById<Button>(Resource.Id.deleteCustomBtn);
            // The deleteCustomBtn button deletes the selected point; its label and background
            // follow the selection.
            _deleteCustomBtn.Click += HandleCustomCurveDeleteBtnClick;
            _customGraph = View.View.FindViewById<ServoCustomCurveGraph>(Resource.Id.servoCustomGraph);
            _customGraph.SelectedPointNumChanged += HandleCustomSelectedPointNumChanged;
            // Called after the handler is attached, so any change event this raises sets the
            // button and slider labels for the first point.
            _customGraph.SetSelectedPoint(0);
            _customCurveWiredUp = true;
        }

        private void SetTabLabels()
        {
            var tabs = View.View.FindViewById<TabControl>(Resource.Id.customCurveTabs);
            // The two tabs show the first and third range labels; Invalidate makes the control
            // redraw with them.
            tabs.TabLabels = new string[] { RangeLabels[0], RangeLabels[2] };
            tabs.Invalidate();
        }

        private void HandleCustomCurveDeleteBtnClick(object sender, EventArgs e)
        {
            // Acts on whichever point the graph currently has selected.
            _customGraph.DeleteSelectedPoint();
        }

        private void HandleCustomSelectedPointNumChanged(object sender, EventArgs e)
        {
            _deleteCustomBtn.Text = $"Delete P{_customGraph.SelectedPointNum}";
            // Only the background drawable differs between required and optional points.
            if (_customGraph.SelectedPointIsRequired)
            {
                _deleteCustomBtn.Background = View.Resources.GetDrawable(Resource.Drawable.btn_default_disabled, null);
            }
            else
            {
                _deleteCustomBtn.Background = View.Resources.GetDrawable(Resource.Drawable.btn_default, null);
            }
            // The sliders are looked up on each change rather than cached.
            View.View.FindViewById<Slider>(Resource.Id.customXSlider).Label = $"Point {_customGraph.SelectedPointNum}  -  Input (X)";
            View.View.FindViewById<Slider>(Resource.Id.customYSlider).Label = $"Point {_customGraph.SelectedPointNum}  -  Output (Y)";
        }

        #endregion

    }
}
