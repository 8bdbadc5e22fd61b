/*
 * RF hibernate setting; Invalid is 0, the value an unset field holds.
 */
namespace PritaRen.Core
{
    public enum HibernateRfState
    {
        Invalid = 0,
        Enabled = 1,
        Disabled = 2
    }
}
