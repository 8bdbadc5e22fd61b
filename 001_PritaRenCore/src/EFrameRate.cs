/*
 * Frame periods by code, not by milliseconds: 22 ms is 8.
 */
namespace PritaRen.Core
{
    public enum EFrameRate : byte
    {
        FRAMERATE_5_5_MS = 2,
        FRAMERATE_11_MS = 4,
        FRAMERATE_16_5_MS = 6,
        FRAMERATE_22_MS = 8,
    }
}
