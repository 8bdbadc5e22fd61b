/*
 * Selects the altitude reference, with AGL as 0 and MSL as 1.
 */
namespace PritaRen.Core
{
    public enum EGPSAltitudeType
    {
        AGL = 0,
        MSL = 1
    }
}
