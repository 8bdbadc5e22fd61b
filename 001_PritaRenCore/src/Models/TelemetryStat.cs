using System;
using PritaRen.Core.Models.Smart;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// A telemetry value with the lowest and highest readings seen since the first one or the last
    /// reset.
    /// </summary>
    public class TelemetryStat : VerifiableField<float>
    {
        public float Min;
        public float Max;

        /// <summary>
        /// The first reading starts the range.
        /// </summary>
        public void Update(float value)
        {
            Min = IsValid ? Math.Min(Min, value) : value;
            Max = IsValid ? Math.Max(Max, value) : value;
            Value = value;
            IsValid = true;
        }

        /// <summary>
        /// Starts the range again from the latest reading.
        /// </summary>
        public void Reset()
        {
            Min = Max = Value;
        }
    }
}
