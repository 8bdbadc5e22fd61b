/*
 * Shows one Bluetooth device as a row with its name and a select button. The button's click is
 * raised again as selectButtonClicked with this view as sender, so a listener can read Device.
 */
#region Usings

using System;
using Android.Bluetooth;
using Android.Content;
using Android.Views;
using Android.Widget;

#endregion

namespace PritaRen.UI.Views
{
  class BluetoothDeviceView : FrameLayout
  {
    #region Public Members

    public event EventHandler selectButtonClicked;

    #endregion 

    #region Private Member Variables

    View           _view;
    Button         _selectButton;
    TextView       _deviceNameTextView;
    BluetoothDevice _device;
    #endregion

    #region Constructor
    public BluetoothDeviceView(Context context, BluetoothDevice device) : base(context)
    {
      // With attachToRoot true, Inflate returns the root, so _view is this view and FindViews
      // searches it.
      _view          = LayoutInflater.FromContext(context).Inflate(Resource.Layout.BlueToothDeviceView, this, true);
      _view.SetBackgroundResource(Resource.Drawable.device_repeater);
      _device        = device;

      FindViews(_view);
      _deviceNameTextView.SetText(this.GetDeviceName(), TextView.BufferType.Normal);

      this._selectButton.Click += (s, e) => this.selectButtonClicked?.Invoke(this, e);
      
      SetLayoutParameters();
    }
    #endregion

    #region "Private Methods"

    /// <summary>
    /// Returns blue tooth device.
    /// </summary>
    /// <returns></returns>
    public BluetoothDevice Device { get { return _device; } }

    void FindViews(View view)
    {
      _selectButton = _view.FindViewById<Button>(Resource.Id.select_device);
      _deviceNameTextView = _view.FindViewById<TextView>(Resource.Id.device_name);
    }
    private string GetDeviceName()
    {
      // Drops the first eight characters of the name; "ABCDEFGH-1" shows as "-1", and a shorter or
      // null name throws.
      return Device.Name.Substring(8);
    }

    private void SetLayoutParameters()
    {
      var layoutParams   = new MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
      // Leaves 20 pixels below the row.
      layoutParams.BottomMargin = 20;
      this.LayoutParameters = layoutParams;
    }
    #endregion
  }
}
