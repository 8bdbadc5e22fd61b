/*
 * Dialog for picking a Trimmer from the rows of trimmer_select_ll, each row holding a button and
 * optionally a Switch. Row i stands for Trimmer values 2i and 2i+1, and the switch chooses between
 * them; selection, highlighting and filtering all convert between rows and values by that factor.
 * Picks come from taps or from TrimmerClicked events on the shared MonitorStatus. Picking from
 * another row whose trimmer already has an assignment asks for confirmation, then unassigns it.
 * Rows can be hidden by the TrimmerTypes filter, and Ok or Cancel returns the selected trimmer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.UI.Views;

namespace PritaRen.UI.Dialogs
{
	public class DialogTrimmerSelectEventArgs : DialogResultEventArgs
	{
		public Trimmer SelectedTrimmer { get; set; }
	}

	public class DialogTrimmerSelectFragment : BaseDialogFragment<DialogTrimmerSelectEventArgs>
	{
		/// <summary>
		/// Number of Trimmer values per row: row 3 covers values 6 and 7.
		/// </summary>
		private const int _NONE_OFFSET = 2;
		private Trimmer _selectedTrimmer;
		private TrimmerTypes _trimmerTypes;
		private Drawable _selectedBkgnd;
		private Drawable _defaultBkgnd;
		private MonitorStatus _monitor;
		private TrimmerManager _trimmerManager;

		public DialogTrimmerSelectFragment(Trimmer selectedTrimmer, TrimmerTypes trimmerTypes)
		{
			_selectedTrimmer = selectedTrimmer;
			_trimmerTypes = trimmerTypes;
			_trimmerManager = MvvmCross.Platform.Mvx.Resolve<TrimmerManager>();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.dialog_trimmer_select, container, false);

			WireUpOkCancelButtons(view);

			// Must run before WireUpButtons, which highlights the rows and replaces the first
			// button's background that is read here.
			FetchDrawables(view);

			WireUpButtons(view);
			LimitTrimmerTypes(view);

			WireUpWiggleSelect();

			return view;
		}

		private void WireUpOkCancelButtons(View view)
		{
			Button okBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_ok);
			okBtn.Click += (sender, e) =>
			{
				DismissAndRaiseEvent(DialogResult.Ok, new DialogTrimmerSelectEventArgs
				{
					SelectedTrimmer = _selectedTrimmer
				});
			};
			Button cancelBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_cancel);
			cancelBtn.Click += (sender, e) =>
			{
				DismissAndRaiseEvent(DialogResult.Cancel, new DialogTrimmerSelectEventArgs
				{
					SelectedTrimmer = _selectedTrimmer
				});
			};
		}

		private void FetchDrawables(View view)
		{
			_defaultBkgnd = Resources.GetDrawable(Resource.Drawable.text_button_border, null);

			LinearLayout group = view.FindViewById<LinearLayout>(Resource.Id.trimmer_select_ll);
			// The first row's button background from the inflated layout serves as the selected
			// look; every other row gets the bordered drawable.
			var selectedLeftBtn = (group.GetChildAt(0) as LinearLayout).GetChildAt(0) as Button;
			_selectedBkgnd = selectedLeftBtn.Background;
		}

		private void WireUpButtons(View view)
		{
			LinearLayout group = view.FindViewById<LinearLayout>(Resource.Id.trimmer_select_ll);

			for (int i = 0; i < group.ChildCount; i++)
			{
				var pair = group.GetChildAt(i) as LinearLayout;
				(pair.GetChildAt(0) as Button).Click += HandleButtonClick;

				var switchVw = pair.GetChildAt(1) as Switch;
				if (switchVw != null)
				{
					// A switch click goes through the same handler, so flipping the switch
					// reselects the row with its other value.
					switchVw.Click += HandleButtonClick;
				}
			}
			HighlightSelectedButton(group);
		}

		private void LimitTrimmerTypes(View view)
		{
			if (_trimmerTypes == TrimmerTypes.All)
				return;

			LinearLayout group = view.FindViewById<LinearLayout>(Resource.Id.trimmer_select_ll);
			for (int i = 0; i < group.ChildCount; i++)
			{
				var pair = group.GetChildAt(i) as LinearLayout;
				// Row index to the even value of that row, used only to test its category.
				Trimmer currentTrimmer = (Trimmer)(i * _NONE_OFFSET);

				if (_trimmerTypes.HasFlag(TrimmerTypes.All))
				{
					continue;
				}

				// Rows whose category the filter excludes are collapsed; the switch and pot rows
				// are tested by their exact value.
				if (currentTrimmer.IsTrimmer() && !_trimmerTypes.HasFlag(TrimmerTypes.Trimmers))
				{
					pair.Visibility = ViewStates.Gone;
				}
				else if (currentTrimmer.IsButton() && !_trimmerTypes.HasFlag(TrimmerTypes.Buttons))
				{
					pair.Visibility = ViewStates.Gone;
				}
				else if (currentTrimmer == Trimmer.TrimmerSW && !_trimmerTypes.HasFlag(TrimmerTypes.Switch))
				{
					pair.Visibility = ViewStates.Gone;
				}
				else if (currentTrimmer == Trimmer.TrimmerPot && !_trimmerTypes.HasFlag(TrimmerTypes.Knob))
				{
					pair.Visibility = ViewStates.Gone;
				}
			}
		}

		private void HandleButtonClick(object sender, EventArgs e)
		{
			// The sender is the button or the switch; its parent is the row, and the row's parent
			// is the list, which gives the row index.
			LinearLayout pair = (sender as View).Parent as LinearLayout;
			LinearLayout parentLayout = pair.Parent as LinearLayout;

			Trimmer newTrimmer = (Trimmer)(parentLayout.IndexOfChild(pair) * _NONE_OFFSET);
			var switchVw = pair.GetChildAt(1) as Switch;
			// An unchecked switch selects the odd value: row 2 gives 5 when unchecked and 4 when
			// checked.
			if (switchVw is object && !switchVw.Checked)
			{
				newTrimmer = newTrimmer + 1;
			}

			TrySetSelectedTrimmer(newTrimmer, parentLayout);
		}

		private void TrySetSelectedTrimmer(Trimmer newTrimmer, LinearLayout parentLayout)
		{
			// Integer division groups both values of a row, so 4 and 5 count as the same and
			// changing the switch within a row never prompts.
			bool trimmerIdAreSame = (int)newTrimmer / 2 == (int)_selectedTrimmer / 2;
			if (newTrimmer != Trimmer.None && !trimmerIdAreSame)
			{
				// A value here means the new trimmer is already assigned. Selection waits for the
				// user's answer, and on No nothing changes.
				TrimmerUse? use = _trimmerManager.GetTrimmerAssignment(newTrimmer);
				if (use.HasValue)
				{
					var popup = new DialogYesNoFragment
					{
						YesButtonText = Resource.String.SetTrimmerQuestion_Ok,
						NoButtonText = Resource.String.SetTrimmerQuestion_Cancel,
						Message = Resource.String.SetTrimmerQuestion_Message
					};
					popup.Dismissed += (dissmissedArgs) =>
					{
						if (dissmissedArgs.Result == DialogResult.Ok)
						{
							SetSelectedTrmmer(newTrimmer, parentLayout, use);
						}
					};
					popup.Show(FragmentManager, "ExitDialog");
					return;
				}
			}

			SetSelectedTrmmer(newTrimmer, parentLayout, null);
		}

		private void SetSelectedTrmmer(Trimmer newTrimmer, LinearLayout parentLayout, TrimmerUse? oldTrimmerUse)
		{
			if (oldTrimmerUse.HasValue)
			{
				// Clears the earlier assignment of the newly chosen trimmer before it becomes
				// selected.
				_trimmerManager.UnassignTrimmer(newTrimmer, oldTrimmerUse.Value);
			}
			_selectedTrimmer = newTrimmer;

			HighlightSelectedButton(parentLayout);
		}

		private void HighlightSelectedButton(LinearLayout parentLayout)
		{
			Android.Graphics.Color textColor = Activity.GetColorExt(Resource.Color.normal_text);

			int index = (int)_selectedTrimmer / 2;
			for (int i = 0; i < parentLayout.ChildCount; i++)
			{
				var pair = parentLayout.GetChildAt(i) as LinearLayout;

				var leftBtn = pair.GetChildAt(0) as Button;
				var rightToggle = pair.GetChildAt(1) as Switch;

				if (i == index)
				{
					leftBtn.SetTextColor(Activity.GetPrimaryAccentColor());
					leftBtn.Background = _selectedBkgnd;

					if (rightToggle is object)
					{
						rightToggle.Visibility = ViewStates.Visible;
						// For a selected value of 7, the index is 3; since 6 < 7 the switch shows
						// unchecked, matching HandleButtonClick's rule that unchecked means odd.
						bool checkState = (index * _NONE_OFFSET) < (int)_selectedTrimmer;
						rightToggle.Checked = !checkState;
					}
					// Asks the list to bring the selected row into focus.
					parentLayout.RequestChildFocus(pair, leftBtn);
				}
				else
				{
					leftBtn.SetTextColor(textColor);
					leftBtn.Background = _defaultBkgnd;
					if (rightToggle is object)
					{
						// Switches are visible only in the selected row.
						rightToggle.Visibility = ViewStates.Gone;
					}
				}
			}
		}

		private void WireUpWiggleSelect()
		{
			_monitor = MvvmCross.Platform.Mvx.Resolve<MonitorStatus>();
			_monitor.TrimmerClicked += HandleTrimmerClicked;
		}

		private void HandleTrimmerClicked(object sender, ClickEventArgs e)
		{
			// Hardware clicks pass only as short clicks, except from the switch trimmer, which
			// passes on any click type. The checks after this one mirror LimitTrimmerTypes.
			if (e.ClickType != ClickType.ShortClick && e.Trimmer != Trimmer.TrimmerSW)
			{
				return;
			}
			if (e.Trimmer == Trimmer.TrimmerPot && !_trimmerTypes.HasFlag(TrimmerTypes.Knob))
			{
				return;
			}
			if (e.Trimmer.IsTrimmer() && !_trimmerTypes.HasFlag(TrimmerTypes.Trimmers) && _trimmerTypes != TrimmerTypes.All)
			{
				return;
			}
			if (!e.Trimmer.IsTrimmer() &&
				!_trimmerTypes.HasFlag(TrimmerTypes.Buttons) &&
				!_trimmerTypes.HasFlag(TrimmerTypes.Switch))
			{
				return;
			}

			// The handler touches views, so the work is posted to the UI thread.
			Activity.RunOnUiThread(() =>
			{
				LinearLayout group = View.FindViewById<LinearLayout>(Resource.Id.trimmer_select_ll);
				TrySetSelectedTrimmer(e.Trimmer, group);
			});
		}

		[SuppressMessage("csharpsquid", "S2325")] //base.OnDestroyView() not fully supported by Mvx implementation
		public override void OnDestroyView()
		{
			base.OnDestroy();
			// Unsubscribes from the shared MonitorStatus so its events stop reaching this fragment
			// once its view is gone.
			_monitor.TrimmerClicked -= HandleTrimmerClicked;
		}
	}
}
