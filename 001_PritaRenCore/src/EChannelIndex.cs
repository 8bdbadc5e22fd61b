/*
 * Zero-based channel slots: steering 0, throttle 1, then aux 1 to 4.
 */
namespace PritaRen.Core
{
    public enum EChannelIndex : byte
    {
        CHANNEL_STR = 0,
        CHANNEL_THR,
        CHANNEL_AUX1,
        CHANNEL_AUX2,
        CHANNEL_AUX3,
        CHANNEL_AUX4,
    }
}
