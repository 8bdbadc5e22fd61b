/*
 * Shows one Model as a list row with its image, name, sort order, edit and activate buttons and a
 * warning button. The constructor sets Model before filling the view, since PopulateViewFromModel
 * and the toggles read it. Button clicks are only forwarded as events; the owner reacts and drives
 * the row back through IsEquipped, SetSortOrder and ToggleSortArrows.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Models;
using PritaRen.UI.Common;
using System;

namespace PritaRen.UI.Views
{
	public class ModelView : FrameLayout
	{
		TextView _sortOrderTextView;
		bool _isEquipped;

		private View _view;
		public event EventHandler SortUpClicked;
		public event EventHandler SortDownClicked;
		public event EventHandler EditClicked;
		public event EventHandler ActivateClicked;
		public event EventHandler WarningClicked;

		public Model Model { get; }

		public bool IsEquipped
		{
			get => _isEquipped;
			set
			{
				// Setting the value, even to the same one, reapplies the activate/equipped
				// visibility at once.
				_isEquipped = value;
				ToggleActivateOrEquipped(this);
			}
		}

		public bool HasWarning => Model.HasWarnings;

		public ModelView(Context context, Model model) : base(context)
		{
			var inflater = LayoutInflater.FromContext(context);
			_view = inflater.Inflate(Resource.Layout.ModelView, this, true);
			WireUpClickEvents(_view);
			Model = model;
			PopulateViewFromModel(_view);
			// _isEquipped is still false here, so a new row starts in the activate state until
			// IsEquipped is set.
			ToggleActivateOrEquipped(_view);
			// Warning visibility is set only here, from Model.HasWarnings at construction time.
			ToggleWarningVisibility(_view);
		}

		private void WireUpClickEvents(View view)
		{
			var sortUpButton = view.FindViewById<ImageButton>(Resource.Id.sortUpButton);
			sortUpButton.Click += (s, e) =>
			{
				SortUpClicked?.Invoke(this, e);
			};

			var sortDownButton = view.FindViewById<ImageButton>(Resource.Id.sortDownButton);
			sortDownButton.Click += (s, e) =>
			{
				SortDownClicked?.Invoke(this, e);
			};

			var editButton = view.FindViewById<Button>(Resource.Id.editButton);
			editButton.Click += (s, e) =>
			{
				EditClicked?.Invoke(this, e);
			};

			var activateButton = view.FindViewById<Button>(Resource.Id.activateButton);
			activateButton.Click += (s, e) =>
			{
				ActivateClicked?.Invoke(this, e);
			};

			var warningButton = view.FindViewById<ImageButton>(Resource.Id.warningButton);
			warningButton.Click += (s, e) =>
			{
				WarningClicked?.Invoke(this, e);
			};
		}

		public void SetSortOrder(int value)
		{
			// Writes the new position into the model as well as the label, so the caller's list
			// and model agree.
			Model.SortOrder = value;
			_sortOrderTextView.Text = value.ToString();
		}

		private void PopulateViewFromModel(View view)
		{
			SetModelViewParameters();

			_sortOrderTextView = view.FindViewById<TextView>(Resource.Id.sortOrder);
			_sortOrderTextView.Text = Model.SortOrder.ToString();

			view.FindViewById<TextView>(Resource.Id.modelNameText).SetText(Model.Name, TextView.BufferType.Normal);
		}

		private void ToggleActivateOrEquipped(View view)
		{
			// Gone removes the activate icon and button from layout, letting the equipped icon and
			// text take their place instead of leaving gaps.
			FindViewById(Resource.Id.activateIcon).Visibility = IsEquipped ? ViewStates.Gone : ViewStates.Visible;
			FindViewById(Resource.Id.activateButton).Visibility = IsEquipped ? ViewStates.Gone : ViewStates.Visible;

			FindViewById(Resource.Id.equippedIcon).Visibility = IsEquipped ? ViewStates.Visible : ViewStates.Gone;
			FindViewById(Resource.Id.equippedText).Visibility = IsEquipped ? ViewStates.Visible : ViewStates.Gone;
		}

		private void ToggleWarningVisibility(View view)
		{
			FindViewById(Resource.Id.warningButton).Visibility = HasWarning ? ViewStates.Visible : ViewStates.Gone;
		}

		public void ToggleSortArrows(bool isFirst, bool isLast)
		{
			if (RootView == null)
			{
				return;
			}
			var sortUpButton = FindViewById<ImageButton>(Resource.Id.sortUpButton);
			var sortDownButton = FindViewById<ImageButton>(Resource.Id.sortDownButton);
			sortUpButton.Visibility = isFirst ? ViewStates.Invisible : ViewStates.Visible;
			sortDownButton.Visibility = isLast ? ViewStates.Invisible : ViewStates.Visible;
		}

		private void SetModelViewParameters()
		{
			var image = _view.FindViewById<ImageView>(Resource.Id.carImage);
			// Relies on _view, so it must run after the layout is inflated in the constructor.
			ImageHelpers.SetImageFromUri(image, Model.ModelImagePath);
		}
	}
}
