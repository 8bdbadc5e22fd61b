/*
 * Shows a palette dialog whose buttons are tinted from ThemeColorHelper.ColorsHexOrdered and lets
 * the user pick one color, marked by a check drawable. The hex passed in preselects its button,
 * and each click moves the check and updates the selected hex. Ok or Cancel dismisses the dialog
 * with that hex in the result. Child 0 of the colors frame is a title, so child i maps to color i
 * − 1.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.UI.Views;

namespace PritaRen.UI.Dialogs
{
	public class DialogColorResultEventArgs : DialogResultEventArgs
	{
		public string ColorHex { get; set; }
	}

	public class DialogColorsFragment : BaseDialogFragment<DialogColorResultEventArgs>
	{
		int _selectedButtonIndex;
		private string _selectedColorHex;
		private Drawable _checkOverlay;
		private int _dialogTitleResID;

		/// <summary>
		/// A dialogTitleResID that is not above zero keeps the layout's own title.
		/// </summary>
		public DialogColorsFragment(string currentColorHex, int dialogTitleResID = -1)
		{
			_selectedColorHex = currentColorHex;
			_dialogTitleResID = dialogTitleResID;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View v = inflater.Inflate(Resource.Layout.dialog_colors, container, false);

			if (_dialogTitleResID > 0)
			{
				TextView titleView = v.FindViewById<TextView>(Resource.Id.tv_dialog_title);
				titleView.SetText(_dialogTitleResID);
			}

			var okBtn = v.FindViewById<Button>(Resource.Id.btn_dialog_ok);
			okBtn.Click += (sender, e) =>
			{
				DismissAndRaiseEvent(DialogResult.Ok, new DialogColorResultEventArgs
				{
					ColorHex = _selectedColorHex
				});
			};

			var cancelBtn = v.FindViewById<Button>(Resource.Id.btn_dialog_cancel);
			cancelBtn.Click += (sender, e) =>
			{
				// Cancel also carries the current selection; callers tell the two outcomes apart
				// by the DialogResult.
				DismissAndRaiseEvent(DialogResult.Cancel, new DialogColorResultEventArgs
				{
					ColorHex = _selectedColorHex
				});
			};

			WireUpColorButtons(v);
			return v;
		}

		private void WireUpColorButtons(View view)
		{
			// Loaded once here and reused by HandleColorButtonClick, so the buttons must be wired
			// before any click is handled.
			_checkOverlay = Resources.GetDrawable(Resource.Drawable.ic_check, Activity.Theme);
			FrameLayout colorsFrame = view.FindViewById<FrameLayout>(Resource.Id.colors_frame);

			for (int i = 0; i < colorsFrame.ChildCount; i++)
			{
				if (i == 0) 
				{
					continue; //title
				}
				var btn = colorsFrame.GetChildAt(i) as Button;
				btn.Click += this.HandleColorButtonClick;

				var colorHex = ThemeColorHelper.ColorsHexOrdered[i - 1];
				var colorInt = Android.Graphics.Color.ParseColor(colorHex);
				btn.Background.SetTint(colorInt);

				// Exact string match, so the hex passed in must have the same format and case as
				// the palette entry to be preselected. With no match, _selectedButtonIndex stays
				// 0.
				if (_selectedColorHex == colorHex)
				{
					_selectedButtonIndex = i;
					btn.SetCompoundDrawablesWithIntrinsicBounds(null, _checkOverlay, null, null);
				}
			}
		}

		/// <summary>
		/// Clears the check on the previous child, then derives the color from the clicked button's
		/// position: child 4 gives ColorsHexOrdered[3].
		/// </summary>
		private void HandleColorButtonClick(object sender, System.EventArgs e)
		{
			FrameLayout colorsFrame = View.FindViewById<FrameLayout>(Resource.Id.colors_frame);
			DeselectCurrentButton(colorsFrame);
			Button clickedBtn = sender as Button;
			_selectedButtonIndex = colorsFrame.IndexOfChild(clickedBtn);

			//account for additional title 
			var index = _selectedButtonIndex - 1;
			_selectedColorHex = ThemeColorHelper.ColorsHexOrdered[index];
			clickedBtn.SetCompoundDrawablesWithIntrinsicBounds(null, _checkOverlay, null, null);
		}

		private void DeselectCurrentButton(FrameLayout colorsFrame)
		{
			// The as-cast with ?. leaves nothing to clear when the child at the stored index is
			// not a Button.
			Button currentBtn = colorsFrame.GetChildAt(_selectedButtonIndex) as Button;
			currentBtn?.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
		}
	}
}
