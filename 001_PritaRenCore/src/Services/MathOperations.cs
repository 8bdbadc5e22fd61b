namespace PritaRen.Core.Services
{
    /// <summary>
    /// Imported as Math by the telemetry dashboard.
    /// </summary>
    public static class MathOperations
    {
        public static bool DoubleIsZero(double value)
        {
            return System.Math.Abs(value) < double.Epsilon;
        }
    }
}
