/*
 * Keyboard view that, after its normal drawing, keeps the canvas from its latest draw in a static
 * field, so other code can draw a key label over it.
 */
#region

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.InputMethodServices;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using PritaRen.Core.ViewModels;

#endregion

namespace PritaRen.UI.Views
{
  internal class CustomKeyboardView : KeyboardView
  {
    #region Private Member Variables

    /// <summary>
    /// Static, so shared by every instance and replaced by whichever one drew last.
    /// </summary>
    public static Canvas canvas;      // Global reference to allow overlay of active key label

    #endregion

    #region Constructors

    public CustomKeyboardView(Context context, IAttributeSet attrs) : base(context, attrs)
    {

    }

    #endregion

    #region Public Methods

    public override void OnDraw(Canvas _canvas)
    {
      base.OnDraw(_canvas);
      canvas = _canvas;     // save reference canvas
    }

    #endregion

  }
}
