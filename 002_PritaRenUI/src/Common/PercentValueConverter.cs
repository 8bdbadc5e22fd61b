/*
 * MvvmCross binding converter that shows an int followed by a percent sign, e.g. 45 becomes "45%".
 */
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace PritaRen.UI.Common
{
     public class PercentValueConverter : MvxValueConverter<int, string>
     {
          protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
          {
               return string.Format("{0}%", value);
          }
     }
}
