/*
 * Travel limits as signed percentages, from -100 to 100.
 */
namespace PritaRen.Core
{
    public enum ETravelExtent : int
    {
        CP_PCT_100 = 100,

        CP_PCT_N100 = -100,
    }
}
