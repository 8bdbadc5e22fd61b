/*
 * Holds a lightbar's on/off flag and two colors as hex strings, raising change notices through
 * PropertyChangedRepeater. All four constructors pass through Init, which assigns through the
 * property setters. Default colors come from ThemeColorHelper.
 */
using System;

namespace PritaRen.Core.Models;

public class LightbarConfig : PropertyChangedRepeater
{
    private bool _enabled;
    private string _color0Hex;
    private string _color1Hex;

    public LightbarConfig()
    {
        // Parameterless construction turns the lightbar on, with both colors set to the default.
        Init(true, DefaultColorHex, DefaultColorHex);
    }

    public LightbarConfig(bool enabled)
    {
        Init(enabled, DefaultColorHex, DefaultColorHex);
    }

    /// <summary>
    /// The single color is used for both slots.
    /// </summary>
    public LightbarConfig(bool enabled, string color)
    {
        Init(enabled, color, color);
    }

    public LightbarConfig(bool enabled, string color0, string color1)
    {
        Init(enabled, color0, color1);
    }

    /// <summary>
    /// Assigns through the setters, so a notice is raised only where a value differs from the field
    /// default: enabled false or a null color raises nothing.
    /// </summary>
    private void Init(bool enabled, string color0, string color1)
    {
        Enabled = enabled;
        Color0Hex = color0;
        Color1Hex = color1;
    }

    internal static readonly string DefaultColorHex = ThemeColorHelper.GetDefaultModelColorHex();

    public bool Enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value)
                return;
            _enabled = value;
            NotifyPropertyChanged();
        }
    }

    public string Color0Hex
    {
        get => _color0Hex;
        set
        {
            // Ordinal comparison is case-sensitive, so changing "#ff0000" to "#FF0000" counts as a
            // change and notifies.
            if (string.Equals(_color0Hex, value, StringComparison.Ordinal))
                return;
            _color0Hex = value;
            NotifyPropertyChanged();
        }
    }

    public string Color1Hex
    {
        get => _color1Hex;
        set
        {
            if (string.Equals(_color1Hex, value, StringComparison.Ordinal))
                return;
            _color1Hex = value;
            NotifyPropertyChanged();
        }
    }
}
