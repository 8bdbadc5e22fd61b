/*
 * Lists the saved models in sort order and lets the user create them, import them from storage or
 * over Bluetooth, reorder, edit and activate them. OnCreateView resolves Storage, hooks the view
 * model's three button events and the fragment manager's back stack, then builds the list.
 * ShowModels rebuilds the list from ViewModel.Models when the view is created, after each import
 * and on each back-stack change. Each ModelView row reports its clicks to handlers here, and
 * reordering moves rows inside the LinearLayout instead of rebuilding it. Activation runs on a
 * background task behind a wait dialog, and its results are applied on the UI thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
	[MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
	public partial class ModelManagementFragment : PritaRenFragmentBase<ModelManagmentViewModel>
	{
		const int _MAX_DRIVE_MODES = 5;

		LinearLayout _modelsList;
		Storage _storage;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			_storage = Mvx.Resolve<Storage>();

			MainView = this.BindingInflate(Resource.Layout.Screen_ModelManagement_Fragment);

			WireViewModelEvents();
			ShowModels(MainView);
			// The properties page opens over the list; back on the list, it shows the models as
			// they are now.
			FragmentManager.BackStackChanged += HandleBackStackChanged;

			return MainView;
		}

		void HandleBackStackChanged(object sender, EventArgs e)
		{
			ShowModels(MainView);
		}

		void WireViewModelEvents()
		{
			// Unhooking first keeps the handlers from being attached twice when this runs again,
			// for example after a failed create.
			ClearViewModelEvents();

			ViewModel.CreateNewModelClicked += HandleCreateNewModelClicked;
			ViewModel.ImportFromSDClicked += HandleImportFromSDClicked;
			ViewModel.ReceiveByBluetoothClicked += HandleReceiveByBluetoothClicked;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			ClearViewModelEvents();
			FragmentManager.BackStackChanged -= HandleBackStackChanged;
		}

		void ClearViewModelEvents()
		{
			ViewModel.CreateNewModelClicked -= HandleCreateNewModelClicked;
			ViewModel.ImportFromSDClicked -= HandleImportFromSDClicked;
			ViewModel.ReceiveByBluetoothClicked -= HandleReceiveByBluetoothClicked;
		}

		void HandleCreateNewModelClicked(object sender, EventArgs e)
		{
			// The handlers are detached before creating. If creation succeeds they stay detached,
			// since nothing here reattaches them until OnCreateView runs again. On failure they
			// are rewired and a one-button notice is shown.
			ClearViewModelEvents();
			if (!ViewModel.CreateNewModel())
			{
				WireViewModelEvents();
				ShowConfirmDialog(Resource.String.Management_NoDriveModes, Resource.String.Shared_Ok, false, () => { });
			}
		}

		void ShowConfirmDialog(int stringId, int buttonId, bool confirmRequired, System.Action onConfirm)
		{
				// When confirmRequired is false, NoButtonText is null and the dialog has one
				// button. onConfirm runs only on an Ok result, and the decor-view helper is called
				// after every dismissal, whatever the result.
				var dialog = new DialogYesNoFragment
				{
					Message = stringId,
					YesButtonText = buttonId,
					NoButtonText = confirmRequired ? Resource.String.Shared_No : default(int?)
				};
				dialog.Dismissed += (args) => 
				{
					if (args.Result == DialogResult.Ok)
						onConfirm();

					UIVisibilityChangeHelper.SetDecorViewVisibility(Activity, false);
				};
				dialog.Show(FragmentManager, "SettingsDialog");
		}

		void HandleImportFromSDClicked(object sender, EventArgs e)
		{
			if (!_storage.HasSdPermissions())
			{
				// Without SD permissions, the permission flow is started with a callback that
				// calls this handler again, so the file list is built only on a pass where
				// HasSdPermissions is true.
				_storage.LaunchSdPermissionsDialog(FragmentManager, StartActivityForResult, () => HandleImportFromSDClicked(sender, e));
				return;
			}

			var list = _storage.ListAllModelBackups();
			var dialog = new DialogFileImportFragment(
				Resource.String.Management_CreateNewFromSDFile,
				Resource.String.Management_Title,
				Resource.String.Management_Import,
				true,
				list
			);
			dialog.Dismissed += ImportSelectedModels;
			dialog.Show(FragmentManager, "ImportModelDialog");
		}

		void ImportSelectedModels(DialogFileImportFragmentEventArgs args)
		{
			if (args.Result != DialogResult.Ok)
				return;

			// Each selected file is read and imported on its own, so one bad file does not stop
			// the rest, and all failures share one notice. Example: 3 files with 1 invalid give 2
			// imported models, one failure dialog and then a rebuilt list.
			var failures = 0;
			foreach (var uri in args.SelectedModelUris)
			{
				var json = _storage.ReadTextFile(uri);
				if (!ViewModel.ImportModel(json))
					failures++;
			}

			if (failures > 0)
				new DialogYesNoFragment { Message = Resource.String.Management_ReceiveFromFailure, YesButtonText = Resource.String.Shared_Ok }
					.Show(FragmentManager, "UnableToImportDialog");

			ShowModels(MainView);
		}

		void HandleReceiveByBluetoothClicked(object sender, EventArgs e)
		{
			var dialog = new DialogBluetoothFragment(true);
			dialog.Dismissed += ReceiveBluetoothModel;
			dialog.Show(FragmentManager, "BluetoothImportDialog");
		}

		void ReceiveBluetoothModel(DialogBluetoothFragmentEventArgs args)
		{
			if (args.Result != DialogResult.Ok)
				return;

			if (!ViewModel.ImportModel(args.modelJSON))
				new DialogYesNoFragment { Message = Resource.String.Management_ReceiveFromFailure, YesButtonText = Resource.String.Shared_Ok }
					.Show(FragmentManager, "UnableToImportDialog");

			ShowModels(MainView);
		}

		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Result's only "Ok" if a file was picked
			if (resultCode != Result.Ok)
			{
				base.OnActivityResult(requestCode, resultCode, data);
				return;
			}

			// Handle only importing files here
			var handled = _storage.HandleActivityResult(requestCode, data);
			if (!handled)
				base.OnActivityResult(requestCode, resultCode, data);
		}

		#region Drive Models
		void ShowModels(View view)
		{
			// The list view is looked up and emptied on every call, then filled with new
			// ModelViews, so each rebuild creates new rows with new handler subscriptions.
			_modelsList = view.FindViewById<LinearLayout>(Resource.Id.modelsList);
			_modelsList.RemoveAllViews();

			var models = ViewModel.Models.OrderBy(x => x.SortOrder);
			foreach (var m in models)
			{
				var modelView = new ModelView(view.Context, m);
				AddModelView(modelView);
			}
			ToggleViewsElements();
		}

		void AddModelView(ModelView model)
		{
			model.SortUpClicked += HandleSortUpClicked;
			model.SortDownClicked += HandleSortDownClicked;
			model.EditClicked += HandleEditClicked;
			model.ActivateClicked += HandleActivateClicked;
			model.WarningClicked += HandleWarningClicked;
			_modelsList.AddView(model);
		}

		void ToggleViewsElements()
		{
			// Runs after every rebuild or move. The row at index i gets SortOrder i+1, so orders
			// start at 1; each row gets flags marking it as first or last, and IsEquipped is set
			// where the row's model == Settings.CurrentModel.
			for (int i = 0; i < _modelsList.ChildCount; ++i)
			{
				var modelView = _modelsList.GetChildAt(i) as ModelView;
				// a little uneeded, but helps if out of order - shouldn't really happen
				if (modelView.Model.SortOrder != i + 1)
					modelView.SetSortOrder(i + 1);
				modelView.ToggleSortArrows(i == 0, i == _modelsList.ChildCount - 1);

				modelView.IsEquipped = ViewModel.Settings.CurrentModel == modelView.Model;
			}
		}

		void HandleSortDownClicked(object sender, EventArgs e)
		{
			(sender as ModelView).SetSortOrder((sender as ModelView).Model.SortOrder + 1);

			// After the increment, swapPos indexes the row just below the sender, which is removed
			// and reinserted one place up. Example: the sender at order 2 (index 1) becomes 3,
			// swapPos is 2, the row at index 2 moves to index 1, and ToggleViewsElements renumbers
			// it to 2.
			var swapPos = (sender as ModelView).Model.SortOrder - 1;
			var movedView = _modelsList.GetChildAt(swapPos);

			_modelsList.RemoveViewAt(swapPos);
			_modelsList.AddView(movedView, swapPos - 1);

			ToggleViewsElements();
		}

		void HandleSortUpClicked(object sender, EventArgs e)
		{
			(sender as ModelView).SetSortOrder((sender as ModelView).Model.SortOrder - 1);

			// Mirror of moving down. Example: the sender at order 3 (index 2) becomes 2, swapPos
			// is 1, the row above moves to index 2 below the sender, and ToggleViewsElements gives
			// it order 3.
			var swapPos = (sender as ModelView).Model.SortOrder - 1;
			var movedView = _modelsList.GetChildAt(swapPos);

			_modelsList.RemoveViewAt(swapPos);
			_modelsList.AddView(movedView, swapPos + 1);

			ToggleViewsElements();
		}

		void HandleEditClicked(object sender, EventArgs e)
		{
			ViewModel.EditModel((sender as ModelView).Model);
		}

		void HandleActivateClicked(object sender, EventArgs e)
		{
			// popup warning if needed
			var mv = sender as ModelView;
			// Only the model's first warning is shown, and activation goes ahead however the
			// dialog is dismissed, because the handler ignores its result.
			if (mv.HasWarning)
			{
				var warning = new DialogYesNoFragment
				{
					MessageString = ViewModel.GetWarningDescription(mv.Model.Warnings.First()),
					YesButtonText = Resource.String.Shared_Ok,
					DialogButtonStyle = DialogYesNoButtonStyle.SingleLarge
				};

				warning.Dismissed += (args) =>
				{
					DoActivation(sender, e);
				};
				warning.Show(FragmentManager, "Warning");
			}
			else
			{
				DoActivation(sender, e);
			}
		}

		void DoActivation(object sender, EventArgs e)
		{
			var mv = (sender as ModelView);
			var act = (MainActivity)Activity;

			var waitDialog = new DialogWaitFragment();
			waitDialog.Show(FragmentManager, "Waiter");

			// ActivateModel runs on a pool thread while the wait dialog is shown, and both
			// branches of the continuation go through RunOnUiThread before they touch views or the
			// activity.
			Task.Run(() => ViewModel.ActivateModel(mv.Model))
				.ContinueWith((t) =>
				{
					if (t.IsFaulted)
					{
						Activity.RunOnUiThread(() =>
						{
							CrashUtils.GracefulClose(
								FragmentManager, 
								Resource.String.Management_SelectionError, 
								new SettingsToCPObserverException($"Model Activate Faulted: {t.Exception?.ToString()}")
							);
						});
					}
					else
					{
						// Get UI changes back on the UI thread
						Activity.RunOnUiThread(() =>
						{
							act.ChangeThemeColor(mv.Model.ModelColorHex);
							act.UpdateModelImage(mv.Model.ModelImagePath);

							ViewModel.ShowDashboardHome();

							waitDialog.Dismiss();
						});
					}
				});
		}

		void HandleWarningClicked(object sender, EventArgs e)
		{
			var mv = sender as ModelView;
			if (mv == null)
				return;

			var warning = new DialogYesNoFragment
			{
				MessageString = ViewModel.GetWarningDescription(mv.Model.Warnings.First()),
				YesButtonText = Resource.String.Shared_Ok,
				DialogButtonStyle = DialogYesNoButtonStyle.SingleLarge
			};
			warning.Show(FragmentManager, "Warning");
		}
		#endregion
	}
}
