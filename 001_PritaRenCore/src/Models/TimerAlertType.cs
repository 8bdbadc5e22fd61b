/*
 * Timer alert trigger: on expiry 0, or at a set time value 1.
 */
namespace PritaRen.Core.Models
{
    public enum TimerAlertType : int
    {
        Expired,
        TimeValue
    }
}
