/*
 * Inactivity alert delays: 15 minutes is 0, 30 minutes 1, one hour 2.
 */
namespace PritaRen.Core.Models
{
    public enum InactiveTimerAlertType : int
    {
        A_15_minutes = 0,
        B_30_minutes,
        C_1_hour,
    }
}
