/*
 * Feeds a ViewPager with one MvvmCross fragment per view model, in sequence order. Each fragment's
 * Java class is found from its view model's type name. The fragment is created on the first
 * request for its position, gets its view model attached and is then cached. Returning
 * PositionNone for every item makes the pager treat all pages as changed whenever the data set is
 * announced as changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V13.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.FullFragging.Fragments;

namespace PritaRen.UI
{
    public class MvxPagerFragmentAdapter : FragmentPagerAdapter
    {
        private readonly Context _context;
        private readonly MvxFragment[] _fragments;
        
        public MvxPagerFragmentAdapter(Context context, FragmentManager fragmentManager, IEnumerable<MvxViewModel> pageViewModels) : base(fragmentManager)
        {
            this._context = context;
            this.PageViewModels = pageViewModels;
            // The cache is sized from Count once here, so it has one slot per view model present
            // at construction.
            this._fragments = new MvxFragment[Count];
        }

        #region Properties

        public IEnumerable<MvxViewModel> PageViewModels { get; private set; }

        public override int Count
        {
            get
            {
                return PageViewModels.Count();
            }
        } 

        #endregion
        

        /// <summary>
        /// ElementAt walks the sequence from its start, so each call costs up to the position. The
        /// fragment slot for a position is filled once and reused on later calls.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            var viewModel = PageViewModels.ElementAt(position);
            var fragment = this._fragments[position];
            if (fragment == null)
            {
                fragment = (MvxFragment)Fragment.Instantiate(_context, GetFragmentJavaName(viewModel.GetType()));
                fragment.ViewModel = viewModel;
                this._fragments[position] = fragment;
            }
            return fragment;
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        /// <summary>
        ///     Returns the Java class name of the fragment that belongs to the given view model type.
        /// </summary>
        /// <param name="viewModelType">The type of the view model.</param>
        /// <returns>The Java class name of the fragment.</returns>
        protected virtual string GetFragmentJavaName(Type viewModelType)
        {
            // For example, DriveModeViewModel maps to "pritaren.ui.fragments.DriveModeFragment".
            // The namespace is dropped and the rest is used as is.
            string withoutNamespace = viewModelType.Name;
            if (!withoutNamespace.EndsWith("ViewModel"))
            {
                throw new ArgumentException("ViewModel is not named appropriately.");
            }
            
            // Trims the nine-character suffix: SettingsViewModel, 17 characters long, keeps its
            // first 8, Settings.
            string withoutPostfix = withoutNamespace.Substring(0, withoutNamespace.Length - "ViewModel".Length);

            return "pritaren.ui.fragments." + withoutPostfix + "Fragment";
        }

        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            return PositionNone;
        }
    }
}
