/*
 * Battery chemistries numbered from 0 in listed order; reordering renumbers them.
 */
namespace PritaRen.Core.Models.Smart
{
    public enum BatteryChemistryTypes
    {
        LiHV,
        LiPo,
        LiIon,
        LiFe,
        Pb,
        NiMH
    }
}
