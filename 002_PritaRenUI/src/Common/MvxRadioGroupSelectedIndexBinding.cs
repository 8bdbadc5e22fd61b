/*
 * Implements and registers a two-way MvvmCross binding named SelectedIndex on an Android
 * RadioGroup. SetValueImpl checks the button at the given position, and HandleCheckedChange
 * reports the checked button's position back to the source. Positions count only RadioButton
 * children, so with children [label, A, B], B is position 1. Register must run during binding
 * setup, before any layout uses the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid.Target;

namespace PritaRen.UI.Common
{
	/// <summary>
	/// The "SelectedIndex" of a RadioGroup: the position of its checked button among the group's
	/// radio buttons, kept in step both ways (an enum source takes the position as its value).
	/// </summary>
	public class MvxRadioGroupSelectedIndexBinding : MvxAndroidTargetBinding
	{
		public MvxRadioGroupSelectedIndexBinding(RadioGroup radioGroup) : base(radioGroup)
		{
		}

		public static void Register(IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<RadioGroup>("SelectedIndex", radioGroup => new MvxRadioGroupSelectedIndexBinding(radioGroup));
		}

		public override Type TargetType => typeof(int);

		public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

		protected override void SetValueImpl(object target, object value)
		{
			var radioGroup = (RadioGroup)target;
			// An index past the last button, or a negative one, yields null and leaves the current
			// check unchanged.
			var button = RadioButtons(radioGroup).ElementAtOrDefault((int)value);
			if (button != null)
			{
				radioGroup.Check(button.Id);
			}
		}

		public override void SubscribeToEvents()
		{
			((RadioGroup)Target).CheckedChange += HandleCheckedChange;
		}

		void HandleCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
		{
			// FindIndex gives -1 when no listed button has the checked id, for example after the
			// check is cleared.
			FireValueChanged(RadioButtons((RadioGroup)Target).FindIndex(button => button.Id == e.CheckedId));
		}

		static List<RadioButton> RadioButtons(RadioGroup radioGroup)
		{
			return Enumerable.Range(0, radioGroup.ChildCount).Select(radioGroup.GetChildAt).OfType<RadioButton>().ToList();
		}

		protected override void Dispose(bool isDisposing)
		{
			// Removing the handler stops the group from keeping this binding alive and from firing
			// into it after disposal.
			if (isDisposing)
			{
				((RadioGroup)Target).CheckedChange -= HandleCheckedChange;
			}
			base.Dispose(isDisposing);
		}
	}
}
