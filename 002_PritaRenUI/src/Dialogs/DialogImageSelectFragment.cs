/*
 * Dialog for choosing an image, either a bundled one listed by ImageHelpers.GetResources or a file
 * picked with the system document picker and imported by Storage. The list shows the current image
 * first, then an import entry, then every other bundled image, each after a gradient bar. Clicking
 * an entry marks it current and records its Uri, and Ok or Cancel returns the last recorded Uri. A
 * successful import replaces the current image and rebuilds the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Common;
using PritaRen.UI.Views;

namespace PritaRen.UI.Dialogs
{
	public partial class DialogImageSelectFragment : BaseDialogFragment<DialogImageSelectFragmentEventArgs>
	{
		private Android.Net.Uri _currentImage;
		private PritaRen.UI.Common.Storage _storage;
		private string _currentModelName;
		private string _defaultModelName;
		private List<ImageSelectionView> _views;
		private View _view;
		/// <summary>
		/// Request code for the document picker; OnActivityResult matches on it.
		/// </summary>
		private static readonly int INTENT_EXTERNAL_IMAGE = 22011;

		public DialogImageSelectFragment(Android.Net.Uri currentImage, string currentModelName)
		{
			_currentImage = currentImage;
			// The name passed in is also kept as the default, because AddCurrentView may overwrite
			// the current name and an import restores it.
			_defaultModelName = _currentModelName = currentModelName;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// OnActivityResult uses this, so it must be resolved before the picker can be opened
			// from this view.
			_storage = MvvmCross.Platform.Mvx.Resolve<PritaRen.UI.Common.Storage>();

			_view = inflater.Inflate(Resource.Layout.dialog_image_select, container, false);

			WireOkCancelEvents();
			AddImageViews();

			return _view;
		}

		private void WireOkCancelEvents()
		{
			Button okBtn = _view.FindViewById<Button>(Resource.Id.btn_dialog_ok);
			okBtn.Click += (s, e) =>
			{
				DismissAndRaiseEvent(DialogResult.Ok, new DialogImageSelectFragmentEventArgs
				{
					SelectedImageUri = _currentImage
				});
			};

			Button cancelBtn = _view.FindViewById<Button>(Resource.Id.btn_dialog_cancel);
			cancelBtn.Click += (s, e) =>
			{
				DismissAndRaiseEvent(DialogResult.Cancel, new DialogImageSelectFragmentEventArgs
				{
					SelectedImageUri = _currentImage
				});
			};
		}

		/// <summary>
		/// Clears both the layout and _views before adding, so a second call after an import
		/// rebuilds the list without duplicates.
		/// </summary>
		private void AddImageViews()
		{
			List<Tuple<Android.Net.Uri, string>> resources = Common.ImageHelpers.GetResources(Activity);
			_views = new List<ImageSelectionView>();

			LinearLayout group = _view.FindViewById<LinearLayout>(Resource.Id.ll_images);
			group.RemoveAllViews();

			AddCurrentView(resources, group);
			AddGradientBar(group);
			AddImportView(group);

			foreach (var resource in resources)
			{
				// Uris are compared by string form, so the bundled entry equal to the current
				// image appears only once, at the top.
				if (resource.Item1.ToString() != _currentImage.ToString())
				{
					AddGradientBar(group);
					AddImageSelectionView(group, resource.Item1, resource.Item2);
				}
			}
		}

		/// <summary>
		/// Not added to _views, so selection never changes its state; clicking it opens the picker
		/// instead of selecting.
		/// </summary>
		private void AddImportView(LinearLayout group)
		{
			var selectView = new ImageSelectionView(Activity, false,
				Resources.GetString(Resource.String.select_image_list_select),
				Common.ImageHelpers.ResolveUri(Activity, Resource.Drawable.arrow_up_drop_circle));
			selectView.ImageClicked += (s, e) =>
			{
				HandleSelectExternalImageClicked();
			};
			group.AddView(selectView);
		}

		private void AddImageSelectionView(LinearLayout group, Android.Net.Uri uri, string modelName)
		{
			var imageSelView = new ImageSelectionView(Activity, false, modelName, uri);
			imageSelView.ImageClicked += (s, e) =>
			{
				SetSelectedView(imageSelView, uri);
			};
			_views.Add(imageSelView);

			group.AddView(imageSelView);
		}

		private void AddCurrentView(List<Tuple<Android.Net.Uri, string>> resources, LinearLayout group)
		{
			// Compared by string form, as the list below, so an equal Uri in another instance
			// still gives the bundled name.
			var currentGraphic = resources.FirstOrDefault(x => x.Item1.ToString() == _currentImage.ToString());
			// When the current image is not bundled, such as an imported file, the name from the
			// constructor or the one reset after import is kept.
			if (currentGraphic != null)
			{
				_currentModelName = currentGraphic.Item2;
			}

			var currentView = new ImageSelectionView(Activity, true, _currentModelName, _currentImage);
			currentView.ImageClicked += (s, e) =>
			{
				SetSelectedView(currentView, _currentImage);
			};
			_views.Add(currentView);
			group.AddView(currentView);
		}

		private void AddGradientBar(LinearLayout group)
		{
			var space = new Space(Activity);
			// A spacer 14 raw pixels high, followed by the gradient image turned upside down.
			space.LayoutParameters =
				new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 14);
			group.AddView(space);

			var image = new ImageView(Activity);
			image.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.select_gradient, null));
			image.Rotation = 180;
			group.AddView(image);
		}

		/// <summary>
		/// Exactly one view in _views ends up with IsCurrent set: the clicked one.
		/// </summary>
		private void SetSelectedView(ImageSelectionView selectedView, Android.Net.Uri newImageUri)
		{
			foreach (var view in _views)
			{
				view.IsCurrent = view == selectedView;
			}

			_currentImage = newImageUri;
		}

		public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			// A cancelled picker leaves everything unchanged.
			if (resultCode != Result.Ok)
				return;

			// Storage gets first chance at request codes it owns; when it handles one, nothing
			// else here runs.
			if (_storage.HandleActivityResult(requestCode, data))
			{
				return;
			}

			if (requestCode == INTENT_EXTERNAL_IMAGE)
			{
				// If the import yields null, the previous image stays. The name reverts to the
				// default, so a bundled name from before is not carried over to the imported file.
				_currentImage = _storage.ImportFileFromExternal(data.Data) ?? _currentImage;
				_currentModelName = _defaultModelName;

				AddImageViews();
			}
		}

		private void HandleSelectExternalImageClicked()
		{
			var intent = new Intent(Intent.ActionOpenDocument);
			intent.SetType("image/*");
			StartActivityForResult(intent, INTENT_EXTERNAL_IMAGE);
		}
	}
}
