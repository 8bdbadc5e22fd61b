/*
 * Shows a wait animation driven by WaitUiHelper, started when the view is created and stopped in
 * Dismiss before the base dismissal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Content;
using Android.OS;
using Android.Views;
using PritaRen.UI.Common;

namespace PritaRen.UI.Dialogs
{
	public class DialogWaitResultEventArgs : EventArgs
	{
	}

	public class DialogWaitFragment : BaseDialogFragment<DialogResultEventArgs>
	{
		private WaitUiHelper _waitHelper;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.dialog_wait, container, false);

			// The rotations callback does nothing here.
			_waitHelper = new WaitUiHelper(Activity, view, (rotations) =>
				  {
				  });
			_waitHelper.Start();

			return view;
		}

		[SuppressMessage("Usage", "AvoidNullProparate:Avoid Null Parameter evaluation before a Propagate call", Justification = "<Pending>")]
		public override void Dismiss()
		{
			// The helper is null when Dismiss runs before OnCreateView has created it.
			_waitHelper?.Stop();
			base.Dismiss();
		}

	}
}
