using System;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Net;

namespace PritaRen.UI.Views
{
    /// <summary>
    /// Custom view cell (with embedded button and image) used in vehicle profile for the vehicle drawings and images
    /// </summary>
    class ImageSelectionView : FrameLayout
    {
        private bool _isCurrent;

        private View _view;

        /// <summary>
        /// Sets up the custom image selection view
        /// </summary>
        /// <param name="context">Application context</param>
        /// <param name="isCurrent">Current state to assign to button</param>
        /// <param name="modelName">File name associated with image</param>
        /// <param name="imageUri">Image URI for the given file</param>
        public ImageSelectionView(Context context, bool isCurrent, string modelName, Android.Net.Uri imageUri) : base(context)
        {
            _isCurrent = isCurrent;
            // The current flag is stored before inflating, so the overlay drawn at the end of
            // construction matches it.
            _view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.vehicle_image_grid_item, this, true);

            SetLayoutParameters();
            SetImage(imageUri);
            WireEvents(modelName);
            UpdateOverlayVisibility();
        }

        /// <summary>
        /// Sets the layout parameters (space between images for bottom of cell)
        /// </summary>
        private void SetLayoutParameters()
        {
            var layoutParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.BottomMargin = 20;
            LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Wires up the events of the custom button
        /// </summary>
        /// <param name="modelName">File name associated with image</param>
        private void WireEvents(string modelName)
        {
            _view.FindViewById<Button>(Resource.Id.vehicle_image_grid_item_layout_button).Click += (s, e) => ImageClicked?.Invoke(this, EventArgs.Empty);
            _view.FindViewById<TextView>(Resource.Id.vehicle_image_grid_item_image_description).Text = modelName;
        }

        /// <summary>
        /// Sets the image to display on the button
        /// </summary>
        /// <param name="imageUri"></param>
        private void SetImage(Android.Net.Uri imageUri)
        {
            var imageView = _view.FindViewById<ImageView>(Resource.Id.vehicle_image_grid_item_image);
            // The image is cleared first, so an image that fails to load leaves the cell blank
            // instead of showing an older picture.
            imageView.SetImageURI(null);

            // Any load error is swallowed, so a bad or missing image leaves an empty image and the
            // cell still works.
            try
            {
                imageView.SetImageURI(imageUri);
            }
            catch
            {
                //ignore
            }

        }

        /// <summary>
        /// Fires of when the button is clicked
        /// </summary>
        public event EventHandler ImageClicked;

        /// <summary>
        /// Gets or sets a value indicating whether the button is currently selected
        /// </summary>
        public bool IsCurrent
        {
            get { return _isCurrent; }
            // Only the overlay changes here; no event is raised.
            set
            {
                _isCurrent = value;
                UpdateOverlayVisibility();
            }
        }

        /// <summary>
        /// Toggles the visibility of the button overlay to indicate it's selected state
        /// </summary>
        private void UpdateOverlayVisibility()
        {
            // Invisible rather than Gone keeps the cell's layout size fixed when the selection
            // changes.
            if (_isCurrent)
            {
                _view.FindViewById<ImageView>(Resource.Id.vehicle_image_grid_item_image_overlay_selected).Visibility = ViewStates.Visible;
                _view.FindViewById<ImageView>(Resource.Id.vehicle_image_grid_item_image_overlay_unselected).Visibility = ViewStates.Invisible;
                _view.FindViewById<TextView>(Resource.Id.vehicle_image_grid_item_overlay_selected_text).Visibility = ViewStates.Visible;
            }
            else
            {
                _view.FindViewById<ImageView>(Resource.Id.vehicle_image_grid_item_image_overlay_selected).Visibility = ViewStates.Invisible;
                _view.FindViewById<ImageView>(Resource.Id.vehicle_image_grid_item_image_overlay_unselected).Visibility = ViewStates.Visible;
                _view.FindViewById<TextView>(Resource.Id.vehicle_image_grid_item_overlay_selected_text).Visibility = ViewStates.Invisible;
            }
        }
    }
}
