/*
 * Fixed sizes: positions, calibration index bound, curve points and serial text buffer length.
 */
namespace PritaRen.Core
{
    public enum EGeneralLimits : byte
    {
        MAX_POSITIONS = 5,
        MAX_CALIBRATION_IDX = 14,
        MAX_CURVE_POINTS = 7,
        FORMATTED_SERIAL_NUMBER_BUFFER_LEN = 38,
    }
}
