// Stand-in for MvvmCross 5 (MvvmCross.Platform.Converters): value converters, as bindings use them.
using System;
using System.Globalization;

namespace MvvmCross.Platform.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>A typed converter; a value of another type passes through unconverted.</summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>
        /// MvvmCross gives UnsetValue where the cast fails; this stub returns the value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is TFrom from ? Convert(from, targetType, parameter, culture) : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is TTo to ? ConvertBack(to, targetType, parameter, culture) : value;

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
