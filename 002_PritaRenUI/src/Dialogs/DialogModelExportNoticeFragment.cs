/*
 * Shows a one-button notice with a message and an image, both set through properties before the
 * dialog is shown, and reports Ok with null event arguments.
 */
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Dialogs
{
	public class DialogModelExportNoticeFragment : BaseDialogFragment<DialogResultEventArgs>
	{
		public Uri ImageUri { get; set; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.dialog_model_export_notice, container, false);

			WireUiElements(view);

			return view;
		}

		private void WireUiElements(View view)
		{
			var okBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_ok);
			okBtn.Text = Resources.GetString(Resource.String.modelexportnotice_gotit);
			okBtn.Click += (sender, e) =>
			{
				DismissAndRaiseEvent(DialogResult.Ok, null);
			};

			// Message and ImageUri are read only when the view is created, so setting them later
			// does not change a dialog already on screen.
			view.FindViewById<TextView>(Resource.Id.tv_dialog_message).Text = Message;

			view.FindViewById<ImageView>(Resource.Id.iv_dialog_image).SetImageURI(ImageUri);
		}

		public string Message { get; set; }
	}
}
