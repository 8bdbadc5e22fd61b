/*
 * Draws a battery gauge that follows a BatteryService taken from the MvvmCross container. The
 * constructor loads drawables, paint and format strings, reads the label offset, then subscribes.
 * OnFinishInflate and OnDraw retry the subscription while no service is held. Each level event
 * stores percent and voltage and redraws; a touch-down flips the label between the two.
 */
#region Usings

using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross.Platform;
using PritaRen.UI.Common;
using Color = Android.Graphics.Color;
using Debug = System.Diagnostics.Debug;
using Path = Android.Graphics.Path;

#endregion

namespace PritaRen.UI.Views
{
  public class BatteryIndicator : View
  {
    #region Member Variables

    /// <summary>
    /// The battery service
    /// </summary>
    BatteryService _batterySvc;

    /// <summary>
    /// The background
    /// </summary>
    VectorDrawable _background;

    /// <summary>
    /// The fill
    /// </summary>
    ClipDrawable _fill;

    /// <summary>
    /// The value text
    /// </summary>
    Paint _valueText;

    /// <summary>
    /// The display
    /// </summary>
    BatteryIndicatorDisplay _display;

    /// <summary>
    /// Format string for the percent label, filled by DrawTextValue.
    /// </summary>
    string _pctString;

    string _voltString;

    /// <summary>
    /// Extra vertical label offset in the 69-unit drawing space; 15 when the attribute is absent.
    /// </summary>
    int _labelOffset;

    int _currentPercent;

    decimal _currentVoltage;
    #endregion

    #region Ctors
    public BatteryIndicator(Context context) : this(context, null)
    {
    }

    public BatteryIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
    {
      GetResources();
      GetAttributeValues(context, attrs);
      InitializeBatteryService();
    }

    #endregion Ctors
    protected override void OnFinishInflate()
    {
      // The container may not hold the service when the constructor runs, so inflation tries
      // again.
      if ( _batterySvc == null )
        this.InitializeBatteryService();
      base.OnFinishInflate();
    }
    #region Methods

    #region Public Methods

    #region InitializeBatteryService

    /// <summary>
    /// Initializes the battery service.
    /// </summary>
    protected void InitializeBatteryService()
    {
      // Checking CanResolve first leaves the view without a service, instead of throwing, when
      // none is registered; it then draws its default values.
      if (Mvx.CanResolve<BatteryService>())
      {
        _batterySvc = Mvx.Resolve<BatteryService>();

        if (_batterySvc != null)
        {
          _batterySvc.BatteryLevelChanged += HandleBatteryChanged;
          // Pushes the current reading at once, so the first draw shows real values without
          // waiting for a change.
          HandleBatteryChanged(_batterySvc.CurrentPercent, _batterySvc.CurrentVoltage);
        }
      }
    }

    #endregion InitializeBatteryService

    #region DestroyView

    /// <summary>
    /// Destroy this view
    /// </summary>
    public void DestroyView()
    {
      // Nothing else unsubscribes, so the owner must call this to drop the service's reference to
      // the view. If the view is drawn again, OnDraw subscribes once more.
      if (_batterySvc != null)
      {
        _batterySvc.BatteryLevelChanged -= HandleBatteryChanged;
        _batterySvc = null;
      }
    }

    #endregion
    #endregion

    #region Private Methods

    #region HandleBatteryChanged

    /// <summary>
    /// Handles the battery changed.
    /// </summary>
    /// <param name="percent">The percent.</param>
    /// <param name="voltage">The voltage.</param>
    void HandleBatteryChanged(int percent, decimal voltage)
    {
      // ClipDrawable levels run from 0 to 10000, so 0 to 100 percent covers the full range; 42
      // gives 4200 and shows 42% of the fill.
      _fill?.SetLevel(100 * percent);

      _currentPercent = percent;
      _currentVoltage = voltage;

      Invalidate();
    }

    #endregion

    #region GetResources

    /// <summary>
    /// Grab references to drawables and topaz.
    /// </summary>
    void GetResources()
    {
      _background = (VectorDrawable) Resources.GetDrawable(Resource.Drawable.batt_background, this.Context.Theme);
      _fill = (ClipDrawable) Resources.GetDrawable(Resource.Drawable.batt_level, this.Context.Theme);

      _valueText = new Paint
                   {
                     Color = Color.White,
                     TextSize = 23f,
                     AntiAlias = true,
                     Dither = true,
                     TextAlign = Paint.Align.Center
                   };

      _pctString   = Resources.GetString(Resource.String.init_battery_glyph_percent);
      _voltString  = Resources.GetString(Resource.String.init_battery_glyph_voltage);
    }

    #endregion

    #region GetAttributeValues

    /// <summary>
    /// Gets the attribute values.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="attrs">The attrs.</param>
    void GetAttributeValues(Context context, IAttributeSet attrs)
    {
      // Reads the Battery styleable from the layout attributes; Recycle must follow the read to
      // return the typed array.
      var attributeValues = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Battery, 0, 0);
      _labelOffset = attributeValues.GetInt(Resource.Styleable.Battery_batt_label_offset, 15);
      attributeValues.Recycle();
    }
    #endregion

    #region OnDraw

    /// <summary>
    /// Called when [draw].
    /// </summary>
    /// <param name="canvas">The canvas.</param>
    protected override void OnDraw(Canvas canvas)
    {
      if (_batterySvc == null)
        this.InitializeBatteryService();

      // Maps the 69-unit design width onto the view: a 138-pixel-wide view gives scale 2, so
      // bounds 7 to 62 by 0 to 24 land at 14 to 124 by 0 to 48.
      float scale = Width/69f;
      canvas.Scale(scale, scale);
      DrawIndicator(canvas);
      DrawTextValue(canvas);
    }

    #endregion

    #region DrawIndicator

    /// <summary>
    /// Draws the icon.
    /// </summary>
    /// <param name="canvas">The canvas.</param>
    void DrawIndicator(Canvas canvas)
    {
      _background.SetBounds(7, 0, 62, 24);
      _background.Draw(canvas);

      _fill.SetBounds(7, 0, 62, 24);
      _fill.Draw(canvas);
    }

    #endregion

    #region DrawTextValue

    /// <summary>
    /// Draws the text value.
    /// </summary>
    /// <param name="canvas">The canvas.</param>
    void DrawTextValue(Canvas canvas)
    {
      // The label baseline is the offset plus 20, so 35 with the default offset, in scaled units.
      if (_display == BatteryIndicatorDisplay.Percent)
        canvas.DrawText(string.Format(_pctString, _currentPercent), Width / 2f, _labelOffset + 20f, _valueText);
      else
        canvas.DrawText(string.Format(_voltString, _currentVoltage), Width/2f, _labelOffset + 20, _valueText);
    }
    #endregion

    #region OnTouchEvent

    /// <summary>
    /// Handle a touch event
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public override bool OnTouchEvent(MotionEvent e)
    {
      if (e.Action == MotionEventActions.Down)
      {
        // Only touch-down toggles: Voltage becomes Percent, and any other mode becomes Voltage.
        _display = _display == BatteryIndicatorDisplay.Voltage ? BatteryIndicatorDisplay.Percent : BatteryIndicatorDisplay.Voltage;
        Invalidate();
      }

      return base.OnTouchEvent(e);
    }
    #endregion
    #endregion
    #endregion
  }
}
