/*
 * Android input filters that accept or reject each edit by checking the text the edit would
 * produce. Returning an empty string cancels the edit; returning null accepts it. Text that does
 * not parse, such as "" or "-", is accepted so that partial entry stays possible. The clamping
 * variant also compares the value with the number in another EditText.
 */
using Android.Text;
using Android.Widget;
using Java.Lang;

namespace PritaRen.UI.Common
{
    class NumericRangeClampingInputFilter : Java.Lang.Object, IInputFilter
    {
        private EditText _clampingControl;
        private bool _lessThan;
        private float _maxValue;
        private float _minValue;

        public NumericRangeClampingInputFilter(float minValue, float maxValue, EditText clampingControl, bool lessThan)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            _lessThan = lessThan;
            _clampingControl = clampingControl;
        }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            // The candidate text is the part before dstart, the inserted source, and the part
            // after dend.
            var destClipped = dest.SubSequence(0, dstart);

            var sourceString = source.ToString();

            var afterDest = "";
            if (dend < dest.Length())
            {
                afterDest = dest.SubSequence(dend, dest.Length());
            }

            float number;
            if (float.TryParse(destClipped + sourceString + afterDest, out number))
            {
                // Example: min 0, max 20, other field 5, lessThan false. Typing "3" gives 3 <= 5
                // and 30 > 20, so it is rejected; with max 100, 30 <= 100 keeps it.
                float clamp = GetClampingControlValue();
                // The comparison with the other field is strict: with lessThan set the value must
                // be below it, otherwise above it. A value not yet above it is kept while another
                // digit could still take it there, so 10 can be typed above 5.
                if (number < _minValue || number > _maxValue
                    || (_lessThan && number >= clamp) || (!_lessThan && number <= clamp && number * 10 > _maxValue))
                {
                    // An empty replacement discards the typed characters, leaving the field
                    // unchanged.
                    return new String("");
                }
            }

            return null;
        }

        private float GetClampingControlValue()
        {
            float result;

            // Default to big possitive or big negative value to disable clamping if there is no clamping control or value
            if (_clampingControl == null || !float.TryParse(_clampingControl.Text, out result))
            {
                // These extremes make the comparison with the other field always pass.
                if (_lessThan)
                {
                    return float.MaxValue;
                }
                else
                {
                    return float.MinValue;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// The constructor overload picks integer or float mode; only the fields for that mode are set
    /// and read.
    /// </summary>
    class NumericRangeInputFilter : Java.Lang.Object, IInputFilter
    {
        private bool _isInteger;
        private float _maxValueFloat;
        private float _minValueFloat;
        private int _maxValueInt;
        private int _minValueInt;

        public NumericRangeInputFilter(int minValue, int maxValue)
        {
            _minValueInt = minValue;
            _maxValueInt = maxValue;
            _isInteger = true;
        }

        public NumericRangeInputFilter(float minValue, float maxValue)
        {
            _minValueFloat = minValue;
            _maxValueFloat = maxValue;
            _isInteger = false;
        }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            if (_isInteger)
            {
                return HandleInteger(source, dest, dstart, dend);
            }
            else
            {
                return HandleFloat(source, dest, dstart, dend);
            }
        }

        private ICharSequence HandleFloat(ICharSequence source, ISpanned dest, int dstart, int dend)
        {
            var destClipped = dest.SubSequence(0, dstart);


            var sourceString = source.ToString();


            var afterDest = "";

            if (dend < dest.Length())
            {
                afterDest = dest.SubSequence(dend, dest.Length());
            }

            float number;
            if (float.TryParse(destClipped + sourceString + afterDest, out number))
            {
                // Bounds are inclusive: with range 0 to 10, both 0 and 10 are accepted.
                if (number < _minValueFloat || number > _maxValueFloat)
                {
                    return new String("");
                }
            }

            return null;
        }

        private ICharSequence HandleInteger(ICharSequence source, ISpanned dest, int dstart, int dend)
        {
            var destClipped = dest.SubSequence(0, dstart);


            var sourceString = source.ToString();

            var afterDest = "";

            if (dend < dest.Length())
            {
                afterDest = dest.SubSequence(dend, dest.Length());
            }

            int number;
            // Uses int.TryParse, so the bounds are compared as whole numbers.
            if (int.TryParse(destClipped + sourceString + afterDest, out number))
            {
                if (number < _minValueInt || number > _maxValueInt)
                {
                    return new String("");
                }
            }

            return null;
        }
    }
}
