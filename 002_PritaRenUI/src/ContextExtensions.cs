/*
 * Android and MvvmCross helpers: resolving the theme's accent color and color resources into Color
 * values, making a view visible (inflating it first if it is a ViewStub, under a fragment's
 * bindings), and inflating layouts with bindings.
 */
using System;
using Android.Content;
using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Runtime;

using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Views;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Droid.Views;
using MvvmCross.Platform.Platform;
using MvvmCross.Binding.BindingContext;

using ACR = PritaRen.UI.Resource;

namespace PritaRen.UI
{
    public static class ContextExtensions
    {
        public static Color GetPrimaryAccentColor(this Context context)
        {
            var typedValue = new TypedValue();            

            // Passing true follows attribute references to the final value, so Data holds the
            // packed ARGB integer the Color is built from.
            context.Theme.ResolveAttribute(PritaRen.UI.Resource.Attribute.colorAccent, typedValue, true);
            return new Color(typedValue.Data);
        }

        public static void SetViewStubVisibilityAndInflate(this View view, MvxFragment fragment, ViewStates visibility)
        {
            // Only a ViewStub being made visible is inflated; hiding it, or any other view, just
            // changes visibility.
            if (view is ViewStub && visibility == ViewStates.Visible)
            {
                var stub = (ViewStub)view;
                // The registration makes the fragment's binding context current during inflation,
                // so bindings in the stub's layout attach to its view model; disposal removes it
                // again.
                using (new MvxBindingContextStackRegistration<IMvxAndroidBindingContext>(fragment.BindingContext))
                {
                    stub.LayoutInflater = fragment.Activity.LayoutInflater;
                    stub.Inflate();
                }
            }

            if (view.Visibility != visibility)
            {
                view.Visibility = visibility;
            }
        }

        public static Color GetColor(this Fragment fragment, int colorResource)
        {
            return new Color(ContextCompat.GetColor(fragment.Activity, colorResource));
        }

        public static Color GetColorExt(this Context context, int colorResource)
        {
            return new Color(ContextCompat.GetColor(context, colorResource));
        }

        /// <summary>
        /// Inflates the layout with its bindings to the owner's view model; without a parent the
        /// view is not attached.
        /// </summary>
        public static View BindingInflate(this IMvxAndroidBindingContextOwner owner, int resourceId, ViewGroup viewGroup = null)
        {
            // Fully qualified so the call reaches MvvmCross's extension instead of this same-named
            // method.
            return MvvmCross.Binding.Droid.BindingContext.MvxBindingContextOwnerExtensions.BindingInflate(owner, resourceId, viewGroup);
        }
    }
}
