/*
 * Power click type; Double is 0 and therefore the default value.
 */
namespace PritaRen.Core
{
    public enum PwrClickType
    {
        Double = 0,
        Single = 1
    }
}
