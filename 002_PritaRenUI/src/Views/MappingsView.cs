/*
 * Lists one row per receiver channel of a Model, each with the port name and feature description
 * from FeatureEnumerator. Nothing shows until SetModel is called, and each call clears and
 * rebuilds every row.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.UI.Common;

namespace PritaRen.UI.Views
{
	public class MappingsView : LinearLayout
	{
		LayoutInflater _inflater;
		private Model _model;

		public MappingsView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_inflater = LayoutInflater.FromContext(context);
		}

		public void SetModel(Model model, Dictionary<int,string> auxFeatures = null)
		{
			_model = model;
			UpdateModel(auxFeatures);
		}

		private void UpdateModel(Dictionary<int,string> auxFeatures)
		{
			RemoveAllViews();
			var enumerator = new FeatureEnumerator(Resources, _model, true, auxFeatures);
			var none = Resources.GetString(Resource.String.NONE);
			for (int i = 0; i < _model.ReceiverNumChannels; i++)
			{
				var abbrev = enumerator.GetPortName(i);
				var desc = enumerator.GetDescription(i);
				// A row is italic when its feature is inactive or its description is the localized
				// NONE text.
				AddFeatureToView(_inflater, abbrev, desc, enumerator.IsFeatureActive(i) == false || desc == none);
			}
		}

		private void AddFeatureToView(LayoutInflater inflater, string abbrevString, string descriptionString, bool italicize)
		{
			// Inflated with attachToRoot false so the row gets this layout's parameters but is
			// added only once, by AddView below.
			var mixView = inflater.Inflate(Resource.Layout.mixing_list_item, this, false);
			var abbrev = mixView.FindViewById<TextView>(Resource.Id.mix_item_abbrev);
			abbrev.SetText(abbrevString, TextView.BufferType.Normal);
			var desc = mixView.FindViewById<TextView>(Resource.Id.mix_item_desc);
			desc.SetText(descriptionString, TextView.BufferType.Normal);
			if(italicize)
			{
				desc.SetTypeface(desc.Typeface, TypefaceStyle.Italic);
			}
			AddView(mixView);
		}
	}
}
