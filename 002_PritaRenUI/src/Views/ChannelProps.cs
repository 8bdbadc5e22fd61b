#region Usings

using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;

#endregion

namespace PritaRen.UI.Views
{
  public class ChannelProps : LinearLayout
  {
    #region Member Variables

    /// <summary>
    /// The fragment
    /// </summary>
    MvxFragment _fragment;

    /// <summary>
    /// The v m
    /// </summary>
    ChannelGroupViewModel _vm;

    /// <summary>
    /// The tabs
    /// </summary>
    TabControl _tabs;

    /// <summary>
    /// The channel index
    /// </summary>
    int _channelIndex;

    /// <summary>
    /// The monitor
    /// </summary>
    MonitorSlider _monitor;

    /// <summary>
    /// The subtrim slider
    /// </summary>
    Slider _stSlider;

    /// <summary>
    /// The low range slider value
    /// </summary>
    Slider _lSlider;

    /// <summary>
    /// The high range slider value
    /// </summary>
    Slider _hSlider;

    /// <summary>
    /// The label strings
    /// </summary>
    string[] _rangeLabels;

    #endregion

    #region Ctors

    public ChannelProps(Context context, IAttributeSet attrs) : base(context, attrs)
    {
      Orientation = Orientation.Vertical;
      LayoutInflater.FromContext(context).Inflate(Resource.Layout.NewCPLayout, this, true);

      _monitor = FindViewById<MonitorSlider>(Resource.Id.monitor);
      _hSlider = FindViewById<Slider>(Resource.Id.high_range);
      _lSlider = FindViewById<Slider>(Resource.Id.low_range);
      _stSlider = FindViewById<Slider>(Resource.Id.subtrim);
    }

    #endregion

    #region OnDetachedFromWindow

    /// <summary>
    /// Called when [detached from window].
    /// </summary>
    protected override void OnDetachedFromWindow()
    {
      // Unhooks every channel, not only the selected one; with no SetViewModel there is none.
      if (_vm == null)
        return;
      foreach (var channel in _vm.Channels)
        channel.PropertyChanged -= HandleChannelPropertyChanged;
    }

    #endregion

    #region SetViewModel

    /// <summary>
    /// Sets the model.
    /// </summary>
    /// <param name="parentFragment">Parent fragment.</param>
    /// <param name="rangeLabels">The range labels.</param>
    public void SetViewModel(MvxFragment parentFragment, string[] rangeLabels)
    {
      // We have a channel group of 1,2 or 3 channels.   We need to let the tablet UI bind the
      // UI element for each individual channel's properties
      _fragment      = parentFragment;
      _rangeLabels   = rangeLabels;

      BindChannelTabs();
      BindChannelProperties();
    }
    #endregion

    #region BindChannelTabs

    /// <summary>
    /// Binds the channel tabs.
    /// </summary>
    private void BindChannelTabs()
    {
      _vm = (ChannelGroupViewModel) _fragment.ViewModel;
      _tabs = FindViewById<TabControl>(Resource.Id.channel_tabs);
      _tabs.TabLabels = MakeTabLabels();
      // Overridden below for aux views, which show a single fixed channel without tabs.
      _channelIndex = _tabs.SelectedIndex;

      if (_vm is SetupAuxViewModel)
      {
        _channelIndex = ((SetupAuxViewModel) _vm).ChannelIndex;
        _tabs.Visibility = ViewStates.Gone;
      }
      else if (_vm.Channels.Count == 1)
      {
        _tabs.Visibility = ViewStates.Gone;
      }
      else
      {
        _tabs.TabsCount = _vm.Channels.Count; 
      }

      _tabs.SelectedIndexChanged += HandleSelectedTabChanged;

      // Only the selected channel is observed; this is moved again in HandleSelectedTabChanged.
      _vm.Channels[_channelIndex].PropertyChanged += HandleChannelPropertyChanged;
    }

    /// <summary>
    /// Handles the property changed for the 2 switch channels
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void HandleChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only a change to ReverseChannel updates the labels; other properties are ignored.
      if (!e.PropertyName.Contains("ReverseChannel"))
        return;

      ShowReverseLabels();
    }

    /// <summary>
    /// Shows the selected channel's direction on the monitor; when reversed, the low and high
    /// labels swap, and the subtrim ends follow them. Without range labels, the slider labels
    /// stay as they are.
    /// </summary>
    void ShowReverseLabels()
    {
      _monitor.ReverseLabels = _vm.Channels[_channelIndex].ReverseChannel;

      if ( this._rangeLabels != null )
      {
        _lSlider.Label = _vm.Channels[_channelIndex].ReverseChannel ? _rangeLabels[2] : _rangeLabels[0];
        _hSlider.Label = _vm.Channels[_channelIndex].ReverseChannel ? _rangeLabels[0] : _rangeLabels[2];
      }

      _stSlider.LeftLabel = _lSlider.Label;
      _stSlider.RightLabel = _hSlider.Label;
    }

    /// <summary>
    /// Makes the tab labels
    /// </summary>
    /// <returns></returns>
    string[] MakeTabLabels()
    {
      var labelStrings = Resources.GetStringArray(Resource.Array.channel_tabs);
      var tabLabels = new string[_vm.Channels.Count];
      for ( int i = 0; i < _vm.Channels.Count; ++i )
      {
        // ServoNumber indexes the channel_tabs string array, so it must be below that array's
        // length.
        tabLabels[i] = labelStrings[_vm.Channels[i].ServoNumber];
      }

      return tabLabels;
    }

    /// <summary>
    /// Handles the selected tab changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    void HandleSelectedTabChanged(object sender, EventArgs e)
    {
      _channelIndex = _tabs.SelectedIndex;

      // Removing before adding keeps a channel that is selected again from getting a second
      // handler.
      _vm.Channels[_channelIndex].PropertyChanged -= HandleChannelPropertyChanged;
      _vm.Channels[_channelIndex].PropertyChanged += HandleChannelPropertyChanged;

      BindChannelProperties();
    }
    #endregion

    #region BindChannelProperties

    /// <summary>
    /// Binds the channel properties
    /// </summary>
    void BindChannelProperties()
    {
      string tabName; 
      // Indexes above 1 all bind to the Third channel properties.
      switch (_channelIndex)
      {
        case 0: tabName = "First"; break;
        case 1: tabName = "Second"; break;
        default: tabName = "Third"; break;
      }

      // Bindings are keyed to this view, so switching tabs clears the old channel bindings before
      // adding new ones.
      _fragment.ClearBindings(this);
      var set = _fragment.CreateBindingSet<MvxFragment, object>();
      set.Bind(_monitor)
        .For(v => v.HighPercent)
        .To($@"{tabName}Channel.HighPercent")
        .WithClearBindingKey(this);

      set.Bind(_monitor)
        .For(v => v.LowPercent)
        .To($@"{tabName}Channel.LowPercent")
        .WithClearBindingKey(this);

      set.Bind(_monitor)
        .For(v => v.SubtrimValue)
        .To($@"{tabName}Channel.SubtrimValue")
        .WithClearBindingKey(this);

      set.Bind(_monitor)
        .For(v => v.CurrentPercent)
        .To($@"{tabName}OutputMonitor")
        .WithClearBindingKey(this);

      _fragment.ClearBindings(_hSlider);
      set.Bind(_hSlider)
        .For(v => v.CurrentValue)
        .To($@"{tabName}Channel.HighPercent")
        .WithClearBindingKey(this);

      _fragment.ClearBindings(_lSlider);
      set.Bind(_lSlider)
        .For(v => v.CurrentValue)
        .To($@"{tabName}Channel.LowPercent")
        .WithClearBindingKey(this);

      _fragment.ClearBindings(_stSlider);
      set.Bind(_stSlider)
        .For(v => v.CurrentValue)
        .To($@"{tabName}Channel.SubtrimValue")
        .WithClearBindingKey(this);

      var reverseSwitch = FindViewById<Switch>(Resource.Id.reverse);
      _fragment.ClearBindings(reverseSwitch);
      set.Bind(reverseSwitch)
        .For(v => v.Checked)
        .To($@"{tabName}Channel.ReverseChannel")
        .WithClearBindingKey(this);

      // IIIINNNNTTTERESTING....   The passed context on MvxFluentBindingDescriptionSet is not available outside
      // of the view the object was constructed in, so all bindings done after this point will fail.
      if ( this._rangeLabels != null )
      {
        // The monitor shows only the first character of each label; all three labels must be
        // non-empty.
        _monitor.RangeLabels = new[] {_rangeLabels[0].ToCharArray()[0], _rangeLabels[1].ToCharArray()[0], _rangeLabels[2].ToCharArray()[0]};
        _lSlider.Label = _rangeLabels[0];
        _stSlider.Label = _rangeLabels[1];
        _hSlider.Label = _rangeLabels[2];
      }

      // These calls have to go here instead else where.
      ShowReverseLabels();

      // Important to run the bindings on the UI thread. Bindings should stack up in the UI queue as they were originated on the View thread.
      _fragment.Activity.RunOnUiThread(() => set.Apply());
    }
    #endregion
  }
}
