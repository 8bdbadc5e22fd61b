/*
 * Runs the landscape factory calibration screen. It shows raw throttle, steering and knob readings
 * from the calibration view, and for every trimmer and button a row of output fields that receive
 * state values from the monitor. OnCreate resolves the monitor, finds the fixed views, builds the
 * rows and then wires events, in that order because each step uses fields the previous one set.
 * Events from both sources are handled by marshalling onto the UI thread. The save button stops
 * calibration with true, while OnDestroy unsubscribes and stops it with false.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Content.PM;
using Android.Graphics;

using MvvmCross.Platform;

using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Views;
using PritaRen.UI.Fragments;
using PritaRen.UI.Common;

using ACR = PritaRen.UI.Resource;
using MvvmCross.Binding.BindingContext;

namespace PritaRen.UI
{
    [Activity(ScreenOrientation = ScreenOrientation.Landscape)]
    public class FactoryModeActivity : PritaRenActivityBase<FactoryModeViewModel>
    {
        Button _saveCalibBtn;
        Button _resetCalibBtn;
        CalibrationView _calibView;
        MonitorStatus _monitor;

        /// <summary>
        /// Output fields per displayed trimmer: three for trimmers (decrease, still, increase) and
        /// two for buttons. The map is filled by AddTrimmerRow, and HandleTrimmerPressed ignores
        /// any trimmer missing from it.
        /// </summary>
        Dictionary<Trimmer, TextView[]> _trimmerOutputs = new Dictionary<Trimmer, TextView[]>();

        TextView _steeringValue;
        TextView _throttleValue;
        TextView _knobValue;

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            this.SetContentView(Resource.Layout.factoryLayout);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            System.Console.WriteLine("FactoryModeActivity(): OnCreate");
            _monitor = Mvx.Resolve<MonitorStatus>();
            FindViews();
            AddTrimmers();
            WireEvents();
        }

        protected override void OnDestroy()
        {
            _calibView.OnRawValuesReceived -= HandleRawValuesReceived;
            _calibView.OnOkToSave -= HandleOnOkToSave;
            base.OnDestroy();
            // The monitor is resolved from the container rather than owned here, so the handler is
            // removed to stop it calling into this destroyed activity.
            _monitor.CalibrationTrimmerPressed -= HandleTrimmerPressed;
            // Passes false, where the save button passes true.
            _calibView.StopCalibration(false);
        }

        void WireEvents()
        {
            _monitor.CalibrationTrimmerPressed += HandleTrimmerPressed;

            _saveCalibBtn.Click += (s, e) =>
            {
                _calibView.StopCalibration(true);
            };

            _resetCalibBtn.Click += (s, e) =>
            {
                _calibView.ClearCalibration();
            };

            _calibView.OnRawValuesReceived += HandleRawValuesReceived;
            _calibView.OnOkToSave += HandleOnOkToSave;
        }

        private void HandleOnOkToSave(object sender, bool okToSave)
        {
        }

        void HandleRawValuesReceived(object sender, Tuple<Int16, Int16, Int16> e)
        {
            // Raw values may arrive off the UI thread, so the text views are updated through
            // RunOnUiThread.
            RunOnUiThread(() =>
            {
                _throttleValue.SetText(e.Item1.ToString(), TextView.BufferType.Normal); //throttle
                _steeringValue.SetText(e.Item2.ToString(), TextView.BufferType.Normal); //steering
                _knobValue.SetText(e.Item3.ToString(), TextView.BufferType.Normal); //knob
            });
        }

        void HandleTrimmerPressed(object sender, Tuple<Trimmer, byte> e)
        {
            if (_trimmerOutputs.ContainsKey(e.Item1))
            {
                RunOnUiThread(() =>
                {
                    TextView[] texts = _trimmerOutputs[e.Item1];
                    // A state with no matching field is ignored, for example state 2 from a button
                    // with two fields.
                    if (e.Item2 >= texts.Length)
                    {
                        return;
                    }

                    var textIndex = e.Item2;
                    // For Trimmers of 3 state (0 -> Down, 1 -> Up, 2 -> Still)
                    // For Buttons of 2 state (0 -> pressed, 1 -> unpressed)
                    if (texts.Length == 3)
                    {
                        // The state is rotated to a field index: with three fields, 0 goes to
                        // field 1, 1 to field 2 and 2 to field 0; with two fields, 0 and 1 swap.
                        // The field gets the raw state number, so state 2 on a trimmer writes "2"
                        // into the decrease field.
                        if (textIndex == 0)
                        {
                            textIndex = 1;
                        }
                        else if (textIndex == 1)
                        {
                            textIndex = 2;
                        }
                        else if (textIndex == 2)
                        {
                            textIndex = 0;
                        }
                    }
                    else if (texts.Length == 2)
                    {
                        if (textIndex == 0)
                        {
                            textIndex = 1;
                        }
                        else
                        {
                            textIndex = 0;
                        }
                    }

                    if (textIndex < texts.Length)
                    {
                        texts[textIndex].SetText(e.Item2.ToString(), TextView.BufferType.Normal);
                    }
                });
            }
        }

        void FindViews()
        {
            _calibView = FindViewById<CalibrationView>(Resource.Id.calibView);
            _saveCalibBtn = FindViewById<Button>(Resource.Id.saveCalV);
            _resetCalibBtn = FindViewById<Button>(Resource.Id.resetCalV);

            _throttleValue = FindViewById<TextView>(Resource.Id.rawThrottle);
            _steeringValue = FindViewById<TextView>(Resource.Id.rawSteering);
            _knobValue = FindViewById<TextView>(Resource.Id.rawKnob);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        private void AddTrimmers()
        {
            // Names are indexed by the trimmer's numeric value, so the string array needs an entry
            // at every value the order can contain.
            var names = this.Resources.GetStringArray(Resource.Array.trimmer_values_array);
            RelativeLayout trimmerRowLayout = FindViewById<RelativeLayout>(Resource.Id.trimmerRowLayout);
            RelativeLayout buttonRowLayout = FindViewById<RelativeLayout>(Resource.Id.buttonRowLayout);

            // Row order comes from the setup fragment's sorted order, not from enum order.
            int[] trimmerOrder = PritaRen.UI.Fragments.SetupMappingsFragment.GetTrimmerOrderSorted();

            for (int i = 0; i < trimmerOrder.Length; i++)
            {
                Trimmer trimmer = (Trimmer)trimmerOrder[i];

                // Do not display this option
                if (trimmer == Trimmer.None)
                {
                    continue;
                }
                else if (trimmer.IsTrimmer() || trimmer == Trimmer.MICRO_CHANNEL)
                {
                    AddTrimmerRow(names[trimmerOrder[i]], trimmerRowLayout, trimmer, true);
                }

                else if (trimmer.IsButton())
                {
                    AddTrimmerRow(names[trimmerOrder[i]], buttonRowLayout, trimmer, false);
                }
            }
        }

        private void AddTrimmerRow(string trimmerName, RelativeLayout theView, Trimmer trimmer, bool isTrimmer)
        {
            var label = PritaRen.UI.Fragments.SetupMappingsFragment.GetTrimmerName(trimmerName);
            // Each trimmer row adds four views (title and three fields) and each button row three,
            // so counting back that many children finds the previous row's title. For example,
            // with two trimmer rows ChildCount is 8 and index 4 is the second title; -1 marks the
            // first row.
            var previousId = theView.ChildCount > 0 ? theView.GetChildAt(theView.ChildCount - (isTrimmer ? 4 : 3)).Id : -1;

            var trimNameView = PritaRen.UI.Fragments.SetupMappingsFragment.AddTrimmerTitle(this.ApplicationContext, previousId, label, 130);
            theView.AddView(trimNameView);

            _trimmerOutputs[trimmer] = CreateTrimmerOutputView(trimNameView.Id, previousId, trimmer, isTrimmer);
            foreach (var tv in _trimmerOutputs[trimmer])
            {
                theView.AddView(tv);
            }
        }

        private TextView[] CreateTrimmerOutputView(int viewId, int previousRowId, Trimmer trimmer, bool isTrimmer)
        {
            // Fields chain left to right: decrease to the right of the title, still to the right
            // of decrease, increase to the right of still. Trimmer and button rows use different
            // widths and margins.
            var trimmerDecreaseView = MakeOutputField(viewId, previousRowId, isTrimmer ? 60 : 80, isTrimmer ? 13 : 42);

            var trimmerStillView = MakeOutputField(trimmerDecreaseView.Id, previousRowId, 80, 25);

            if (isTrimmer)
            {
                var trimmerIncreaseView = MakeOutputField(trimmerStillView.Id, previousRowId, 70, 13);

                return new TextView[] { trimmerDecreaseView, trimmerStillView, trimmerIncreaseView };
            }
            else
            {
                return new TextView[] { trimmerDecreaseView, trimmerStillView };
            }
        }

        private TextView MakeOutputField(int leftId, int prevRow, int width, int leftMargin)
        {
            var theView = new TextView(this.ApplicationContext);
            // The hash code serves as an id so sibling layout rules can refer to this view.
            theView.Id = theView.GetHashCode();
            theView.SetTextSize(Android.Util.ComplexUnitType.Px, 19);
            theView.Gravity = GravityFlags.CenterHorizontal;

            var trimParams = new RelativeLayout.LayoutParams(width, 26);
            trimParams.LeftMargin = leftMargin;
            // Without a positive left id no RightOf rule is added, and the field sits at the row's
            // left edge plus its margin.
            if (leftId > 0)
            {
                trimParams.AddRule(LayoutRules.RightOf, leftId);
            }

            trimParams.AddRule(LayoutRules.Below, prevRow);

            theView.LayoutParameters = trimParams;

            return theView;
        }
    }

}
