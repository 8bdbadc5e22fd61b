/*
 * Shows the current model's mappings and, below them, one title and description row per trimmer,
 * giving what each trimmer is assigned to. Trimmers come from GetTrimmerOrderSorted in name order.
 * For each one, TrimmerManager supplies the assignment and reversal flag, and AddTrimmerRow places
 * a bold title on the left and the use text on the right of a RelativeLayout, each below the
 * matching view of the previous row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;

namespace PritaRen.UI.Fragments
{
	[MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
	public class SetupMappingsFragment : PritaRenFragmentBase<SetupMappingsViewModel>
	{
		ModelFeatureStringService _stringSvc;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			MainView = this.BindingInflate(Resource.Layout.Screen_SetupMappings_Fragment);

			var mappingsView = MainView.FindViewById<UI.Views.MappingsView>(Resource.Id.modelStatusView1);
			mappingsView.SetModel(ViewModel.CurrentModel);

			AddTrimmerMapppings(MainView);

			return MainView;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
		}

		void AddTrimmerMapppings(View view)
		{
			// Must be set before any row is added, because AddTrimmerDescription formats the use
			// text with it.
			_stringSvc = Mvx.Resolve<ModelFeatureStringService>();

			var trimmerMgr = Mvx.Resolve<TrimmerManager>();

			var trimmerNames = Resources.GetStringArray(Resource.Array.Dashboard_Trimmers);
			var trimmerUses = Resources.GetStringArray(Resource.Array.Brake_Uses);

			// Add Trimmers
			var trimmerView = view.FindViewById<RelativeLayout>(Resource.Id.linearLayoutTrimmers);
			var trimmersOrdered = GetTrimmerOrderSorted();
			for (int i = 0; i < trimmersOrdered.Length; ++i)
				AddTrimmerRow(view, trimmerMgr, trimmerNames, trimmerUses, trimmerView, trimmersOrdered[i]);
		}

		public static int[] GetTrimmerOrderSorted()
		{
			var namedTrimmers = new List<Tuple<string, int>>();
			var trimmerValues = Enum.GetValues(typeof(Trimmer));
			for (int i = 0; i < trimmerValues.Length; ++i)
			{
				var tnum = (Trimmer)trimmerValues.GetValue(i);
				// Keeps only even enum values other than NotAssigned and orders them by enum name.
				// Enum.GetValues lists every name, so Distinct drops repeats where several names
				// share one value.
				if ((int)tnum % 2 == 0 && tnum != Trimmer.NotAssigned)
				{
					var tname = Enum.GetName(typeof(Trimmer), tnum);
					namedTrimmers.Add(new Tuple<string, int>(tname, (int)tnum));
				}
			}

			return namedTrimmers.OrderBy(x => x.Item1)
				.Select(x => x.Item2)
				.Distinct()
				.ToArray();
		}

		private void AddTrimmerRow(View view, TrimmerManager trimmerMgr, string[] trimmerNames, string[] trimmerUses, RelativeLayout trimmerView, int trimmerNameIndex)
		{
			bool isTrimReversed;
			var theUse = trimmerMgr.GetTrimmerAssignment((Trimmer)trimmerNameIndex, out isTrimReversed);
			// The enum's numeric value is also the index into Dashboard_Trimmers, so that array
			// needs an entry at every value returned by GetTrimmerOrderSorted.
			var name = GetTrimmerName(trimmerNames[trimmerNameIndex]);

			// Each row adds a title and then a description, so before a title is added the child
			// at Count-2 is the previous title, and after it the previous description. Example:
			// with children [T1, D1, T2, D2], the new title goes below T2 and the new description
			// below D2. The first row gets -1 and no Below rule.
			int lastControlId = trimmerView.ChildCount > 0
			? trimmerView.GetChildAt(trimmerView.ChildCount - 2).Id
			: -1;

			trimmerView.AddView(AddTrimmerTitle(view.Context, lastControlId, name));

			lastControlId = trimmerView.ChildCount > 1
				? trimmerView.GetChildAt(trimmerView.ChildCount - 2).Id
				: -1;

			trimmerView.AddView(AddTrimmerDescription(view.Context, lastControlId, theUse, (Trimmer)trimmerNameIndex, trimmerUses, isTrimReversed));
		}

		View AddTrimmerDescription(Context context, int viewId, TrimmerUse? theUse, Trimmer trimmer, string[] trimmerUses, bool isReversed)
		{
			var descriptionView = new TextView(context);
			descriptionView.Id = descriptionView.GetHashCode();

			descriptionView.SetTextSize(ComplexUnitType.Px, 19);

			// A null use shows the unassigned text in italics. Otherwise the use's enum value
			// indexes Brake_Uses, and the text is formatted for the current model and given any
			// reversal suffix.
			if (theUse == null)
			{
				descriptionView.Text = Resources.GetString(Resource.String.Mappings_Unassigned);
				descriptionView.SetTypeface(descriptionView.Typeface, TypefaceStyle.Italic);
			}
			else
			{
				descriptionView.Text = _stringSvc.FormatBrakeStringFromModel(trimmerUses[(int)theUse.Value], ViewModel.CurrentModel) + GetReversedText(trimmer, isReversed);
			}

			var newParam = new RelativeLayout.LayoutParams(300, 26);
			newParam.AddRule(LayoutRules.AlignParentRight);

			// Ids come from GetHashCode, and only a positive id adds the Below rule.
			if (viewId > 0)
				newParam.AddRule(LayoutRules.Below, viewId);

			descriptionView.LayoutParameters = newParam;
			return descriptionView;
		}
		string GetReversedText(Trimmer trimmer, bool isReversed)
		{
			var trimStr = trimmer.ToString();
			var normVal = trimStr.EndsWith("Norm");
			// Only trimmers whose enum name ends in Norm get a suffix: (+L) when reversed and (+R)
			// otherwise.
			if (!normVal)
				return "";

			if (isReversed)
				return " (+L)";
			else
				return " (+R)";
		}

		public static View AddTrimmerTitle(Context context, int viewId, string name, int width = 180)
		{
			var labelView = new TextView(context);
			labelView.Id = labelView.GetHashCode();
			labelView.Text = name;
			labelView.SetTypeface(null, TypefaceStyle.Bold);
			labelView.SetTextSize(ComplexUnitType.Px, 20);
			labelView.SetAllCaps(true);
			var newParam = new RelativeLayout.LayoutParams(width, 26);
			newParam.LeftMargin = 35;
			newParam.AddRule(LayoutRules.AlignParentLeft);

			if (viewId > 0)
				newParam.AddRule(LayoutRules.Below, viewId);

			labelView.LayoutParameters = newParam;
			return labelView;
		}

		public static string GetTrimmerName(string name)
		{
			// Cuts the label at the first " (" found after position 0, so "Aux (Ch5)" becomes
			// "Aux". A name without it, or one starting with it, is returned unchanged.
			var p = name.IndexOf(" (");
			if (p > 0)
				return name.Substring(0, p);
			return name;
		}

	}
}
