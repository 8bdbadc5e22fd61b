/*
 * Shows one DriveMode as an editable row and writes edits straight back into that model object.
 * The constructor inflates the layout, hooks the buttons to the public events, then fills the
 * name, the sort order and, when one is set, the flag colour from the model. Name edits and colour
 * picks update the model before the matching TextChanged or ColorChanged event fires, so listeners
 * read the new values from DriveMode. Sort moves and deletion are only announced; the owner must
 * reorder or remove rows and then call SetSortOrder and ToggleSortArrows.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Models;
using PritaRen.UI.Dialogs;
using System;

namespace PritaRen.UI.Views
{
	public class DriveModeView : FrameLayout
	{
		TextView _sortOrderTextView;
		private EditText _text;

		public event EventHandler SortUpClicked;
		public event EventHandler SortDownClicked;
		public event EventHandler DeleteClicked;
		public event EventHandler ColorChanged;
		public event EventHandler TextChanged;

		public DriveMode DriveMode { get; }
		public Color FlagColor => Color.ParseColor(DriveMode.FlagColorHex);

		public DriveModeView(Context context, DriveMode mode) : base(context)
		{
			var inflater = LayoutInflater.FromContext(context);
			var view = inflater.Inflate(Resource.Layout.DriveModeView, this, true);
			WireUpClickEvents(view);

			_text = view.FindViewById<EditText>(Resource.Id.driveModeNameText);
			// Gives each row's name box its own Id in place of the shared layout Id, so rows
			// inflated from the same layout do not share one; after this the box can no longer be
			// found by Resource.Id.driveModeNameText.
			_text.Id = mode.GetHashCode();

			DriveMode = mode;
			PopulateViewFromModel(view);
		}

		private void WireUpClickEvents(View view)
		{
			var sortUpButton = view.FindViewById<ImageButton>(Resource.Id.driveModeSortUpButton);
			sortUpButton.Click += (s, e) =>
			{
				SortUpClicked?.Invoke(this, e);
			};

			var sortDownButton = view.FindViewById<ImageButton>(Resource.Id.driveModeSortDownButton);
			sortDownButton.Click += (s, e) =>
			{
				SortDownClicked?.Invoke(this, e);
			};

			var deleteButton = view.FindViewById<Button>(Resource.Id.deleteButton);
			deleteButton.Click += (s, e) =>
			{
				DeleteClicked?.Invoke(this, e);
			};

			var flagColorButton = view.FindViewById<Button>(Resource.Id.flagColorButton);
			flagColorButton.Click += HandleFlagButtonClick;
		}

		public void SetSortOrder(int value)
		{
			DriveMode.SortOrder = value;
			_sortOrderTextView.Text = value.ToString();
		}

		private void PopulateViewFromModel(View view)
		{
			_text.Text = DriveMode.Name;
			_text.AfterTextChanged += (s, e) =>
			{
				DriveMode.Name = _text.Text;
				TextChanged?.Invoke(this, EventArgs.Empty);
			};

			_sortOrderTextView = view.FindViewById<TextView>(Resource.Id.driveModeSortOrder);
			_sortOrderTextView.Text = DriveMode.SortOrder.ToString();

			// With no colour, the row keeps the layout's colours until one is picked.
			if (DriveMode.FlagColorHex != null)
			{
				SetFlagColorsInUI(view);
			}
		}

		private void SetFlagColorsInUI(View view)
		{
			_text.SetTextColor(FlagColor);
			var imageView = view.FindViewById<ImageView>(Resource.Id.flag1);
			imageView.Drawable.SetTint((int)FlagColor);
			var flagColorButton = view.FindViewById<Button>(Resource.Id.flagColorButton);
			flagColorButton.Background.SetTint((int)FlagColor);
			// During construction no handler can be attached yet, so this first ColorChanged
			// reaches nobody.
			ColorChanged?.Invoke(this, EventArgs.Empty);
		}

		private void HandleFlagButtonClick(object sender, EventArgs e)
		{
			var dialog = new DialogColorsFragment(DriveMode.FlagColorHex, -1);
			dialog.Dismissed += (DialogColorResultEventArgs result) =>
			{
				if (result.Result == DialogResult.Ok)
				{
					DriveMode.FlagColorHex = result.ColorHex;
					SetFlagColorsInUI(this);
				}
			};
			// Needs the view to have been created with an Activity as its context, or the cast
			// fails.
			dialog.Show(((Activity)Context).FragmentManager, "ColorsDialog");
		}

		public void ToggleSortArrows(bool isFirst, bool isLast)
		{
			if (RootView == null)
			{
				return;
			}
			var sortUpButton = FindViewById<ImageButton>(Resource.Id.driveModeSortUpButton);
			var sortDownButton = FindViewById<ImageButton>(Resource.Id.driveModeSortDownButton);
			// Invisible rather than Gone keeps the arrow's space, so rows stay aligned.
			sortUpButton.Visibility = isFirst ? ViewStates.Invisible : ViewStates.Visible;
			sortDownButton.Visibility = isLast ? ViewStates.Invisible : ViewStates.Visible;
		}
	}
}
