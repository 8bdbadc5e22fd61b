/*
 * Lists every mix of the view model as a full-width button, with a spacer and gradient bar between
 * neighbouring buttons; tapping a button opens that mix for editing. The view model's
 * AddNewMixClicked event is subscribed while the view exists. When it fires, either a dialog
 * reports that no more mixes can be created, or a new mix is added and its button is appended with
 * the same separator rule.
 */
using System;

using Android.Runtime;
using Android.Views;
using Android.Widget;

using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;

using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, false)]
    [Register("pritaren.ui.fragments.SetupMixesFragment")]
    public class SetupMixesFragment : PritaRenFragmentBase<SetupMixesViewModel>
    {
        LinearLayout _mixesList;

        Button _addButton;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            MainView = this.BindingInflate(Resource.Layout.Setup_Mixes, null);
            _addButton = MainView.FindViewById<Button>(Resource.Id.add_mix_btn);

            // Subscribe to the view model's "AddNewMixClicked" event so new mixes can be added to the view.
            WireViewModelEvents();
            ShowMixes();

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            ClearViewModelEvents();
        }

        private void WireViewModelEvents()
        {
            // Removing before adding keeps exactly one handler attached, even if this runs more
            // than once for the same view model.
            ClearViewModelEvents();
            ViewModel.AddNewMixClicked += HandleAddNewClicked;
        }

        private void ClearViewModelEvents()
        {
            ViewModel.AddNewMixClicked -= HandleAddNewClicked;
        }

        private void ShowMixes()
        {
            _mixesList = MainView.FindViewById<LinearLayout>(Resource.Id.mixes_list);

            int i = 0;
            foreach (Mix mix in ViewModel.Mixes)
            {
                // The post-increment skips the separator before the first button, so bars appear
                // only between buttons.
                if (i++ > 0) AddGradientBar(_mixesList);

                Button button = CreateButtonView(mix);
                _mixesList.AddView(button);
            }
        }

        private Button CreateButtonView(Mix mix)
        {
            // The style is chosen once, when the button is created, from the mix's Enabled flag.
            int enabledStyle = mix.Enabled ? Resource.Style.PritaRenBgSelector_Dark : Resource.Style.PritaRenBgSelector_Dark_Inactive;

            Button btn = new Button(MainView.Context, null, 0, enabledStyle);

            // Set layout attributes.
            LinearLayout.LayoutParams layoutParams =
                new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

            layoutParams.SetMargins(20, 0, 20, 0);
            btn.LayoutParameters = layoutParams;
            btn.SetPadding(35, 0, 0, 0);
            btn.SetText(mix.Name, TextView.BufferType.Normal);

            // Assign a click behavior.
            btn.Click += (s, e) =>
            {
                ViewModel.EditMixCommand(mix);
            };

            // View tags take a Java object, so the Mix is wrapped in a Java.Lang.Object subclass.
            btn.Tag = new MixTag { Mix = mix };

            return btn;
        }

        private void AddGradientBar(LinearLayout group)
        {
            // Create top spacer.
            Android.Widget.Space spacer = new Android.Widget.Space(MainView.Context);
            spacer.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 14);
            group.AddView(spacer);

            // Add gradient.
            ImageView gradient = new ImageView(MainView.Context);
            gradient.SetImageDrawable(base.Resources.GetDrawable(Resource.Drawable.progress_gradient_bg, null));
            // The gradient drawable is turned upside down for use as a separator.
            gradient.Rotation = 180;
            group.AddView(gradient);
        }

        private void HandleAddNewClicked(object sender, EventArgs e)
        {
            if (ViewModel.CanCreateMix == false)
            {
                // This dialog only sets a dismiss button, and no mix is added.
                DialogYesNoFragment newFragment = new DialogYesNoFragment
                {
                    Message = Resource.String.toast_too_many_mixes,
                    YesButtonText = Resource.String.dialog_dismiss,
                };
                newFragment.Show(FragmentManager, "SettingsDialog");

                return;
            }

            CreateNewMix();
        }

        private void CreateNewMix()
        {
            Mix newMix = ViewModel.AddMix();
            Button newButton = CreateButtonView(newMix);

            // A separator is added only if the list already has children, matching ShowMixes. For
            // example, with one mix present, the bar is added and then the second button.
            if (_mixesList.ChildCount > 0) AddGradientBar(_mixesList);

            _mixesList.AddView(newButton);
        }

        /// <summary>
        /// Holder that lets a managed Mix be stored in an Android view's Tag.
        /// </summary>
        class MixTag : Java.Lang.Object
        {
            public Mix Mix { get; set; }
        }
    }
}
