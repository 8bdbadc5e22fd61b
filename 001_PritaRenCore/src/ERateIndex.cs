/*
 * Rate slots: steering 0, throttle 1 and brake 2.
 */
namespace PritaRen.Core
{
    public enum ERateIndex : byte
    {
        CHRATE_STEERING = 0,
        CHRATE_THROTTLE = 1,
        CHRATE_BRAKE = 2,		/* Not Implemented */
    }
}
