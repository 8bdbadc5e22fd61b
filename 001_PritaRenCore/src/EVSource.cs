/*
 * Mix source codes in numbered blocks: channels 0 to 6, switches 30 to 34, mix sources 40 to 49
 * with 45 unused, then knob and roller entries 52 to 56.
 */
namespace PritaRen.Core
{

    public enum EVSource : byte
    {
        VSOURCE_WHEEL = 0,
        VSOURCE_THROTTLE,
        VSOURCE_AX1,
        VSOURCE_AX2,
        VSOURCE_AX3,
        VSOURCE_AX4,
        VSOURCE_AX5,

        VSOURCE_SWE = 30,
        VSOURCE_SWH,
        VSOURCE_SWI,
        VSOURCE_SWLEFT,
        VSOURCE_SWRIGHT,

        VSOURCE_MOA = 40,
        VSOURCE_AWS = 41,
        VSOURCE_AVC_STR = 42,
        VSOURCE_AVC_THR = 43,
        VSOURCE_DUAL_BRK = 44,
        VSOURCE_IDLE_UP = 46,
        VSOURCE_DUAL_STR = 47,
        VSOURCE_DUAL_THR = 48,
        VSOURCE_ROSS = 49,

        VSOURCE_KNOB = 52,
        VSOURCE_SWTRN = 53,
        VSOURCE_SWCLR = 54,        //the new roller offset here
        VSOURCE_SWBCK = 55,
        VSOURCE_SWROL = 56,
        Aux_1 = VSOURCE_AX1,
        /// <summary>
        /// ID_CHANOUT_MIXER_BASE is 0x20, so this is 32, between the switch and mix blocks; casting
        /// it back to ECPSIDS gives ID_CHANOUT_STR.
        /// </summary>
        TertServoPri = (byte)ECPSIDS.ID_CHANOUT_MIXER_BASE, // base of mix targets, cast back to ECPSIDS
    }
}
