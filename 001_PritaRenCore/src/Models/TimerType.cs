/*
 * Timer counting modes; Stopwatch aliases CountUp and XCTA aliases Repeat.
 */
namespace PritaRen.Core.Models
{
    public enum TimerType : int
    {
        CountUp = 0,
        CountDown,
        Repeat,
        Stopwatch = CountUp,
        XCTA = Repeat
    }
}
