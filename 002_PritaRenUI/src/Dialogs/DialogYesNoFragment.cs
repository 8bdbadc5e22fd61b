/*
 * Configurable confirmation dialog whose properties, set before showing, pick a button style, the
 * message as text or a string resource, its alignment and an extra-wide layout. The button styles
 * are a single large button, a yes/no pair, or no buttons. Yes-type buttons dismiss with Ok and
 * the no button with Cancel, both with null event arguments.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Dialogs
{
	public class DialogYesNoFragment : BaseDialogFragment<DialogResultEventArgs>
	{
		public bool CenterAlignment { get; set; } = true;
		public string MessageString { get; set; }
		/// <summary>
		/// String resource ID, used only when MessageString is null or empty.
		/// </summary>
		public int Message { get; set; }
		public int YesButtonText { get; set; }
		/// <summary>
		/// Null hides the no button in the Dual style.
		/// </summary>
		public int? NoButtonText { get; set; }
		public DialogYesNoButtonStyle DialogButtonStyle { get; set; }
		public bool ExtraWide { get; set; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.dialog_yes_no, container, false);

			// The layout holds separate ok, cancel and single buttons; each style sets the
			// visibility and text of the ones it deals with.
			if (DialogButtonStyle == DialogYesNoButtonStyle.SingleLarge)
			{
				var okBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_ok);
				okBtn.Visibility = ViewStates.Gone;

				var cancelBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_cancel);
				cancelBtn.Visibility = ViewStates.Gone;

				var singleBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_single);
				singleBtn.Visibility = ViewStates.Visible;
				singleBtn.Text = Resources.GetString(YesButtonText);
				singleBtn.Click += (sender, e) =>
				{
					DismissAndRaiseEvent(DialogResult.Ok, null);
				};
			}
			else if (DialogButtonStyle == DialogYesNoButtonStyle.Dual)
			{
				var okBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_ok);
				okBtn.Text = Resources.GetString(YesButtonText);
				okBtn.Click += (sender, e) =>
				{
					DismissAndRaiseEvent(DialogResult.Ok, null);
				};

				var cancelBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_cancel);
				if (NoButtonText is object)
				{
					cancelBtn.Text = Resources.GetString(NoButtonText.Value);
					cancelBtn.Click += (sender, e) =>
					{
						DismissAndRaiseEvent(DialogResult.Cancel, null);
					};
				}
				else
				{
					cancelBtn.Visibility = ViewStates.Gone;
				}
			}
			else if (DialogButtonStyle == DialogYesNoButtonStyle.None)
			{
				var okBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_ok);
				okBtn.Visibility = ViewStates.Gone;

				var cancelBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_cancel);
				cancelBtn.Visibility = ViewStates.Gone;

				var singleBtn = view.FindViewById<Button>(Resource.Id.btn_dialog_single);
				singleBtn.Visibility = ViewStates.Gone;
			}

			TextView messageTv = view.FindViewById<TextView>(Resource.Id.tv_dialog_message);
			if (MessageString is object && MessageString.Length > 0)
			{
				messageTv.Text = MessageString;
			}
			else
			{
				messageTv.Text = Resources.GetString(Message);
			}

			if (!CenterAlignment)
			{
				// Left-aligned, still centered vertically.
				messageTv.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
			}

			if (ExtraWide)
			{
				// A fixed width of 320 raw pixels, weight 1 and centered, replacing the message
				// view's own layout parameters.
				var messageContainerLayoutParams = new LinearLayout.LayoutParams(320, ViewGroup.LayoutParams.MatchParent);
				messageContainerLayoutParams.Gravity = GravityFlags.Center;
				messageContainerLayoutParams.Weight = 1;

				messageTv.LayoutParameters = messageContainerLayoutParams;
			}

			return view;
		}
	}
}
