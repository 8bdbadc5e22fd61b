/*
 * Center-report alarm mode: inhibit 0, tone 1 or vibrate 2; Enabled equals tone.
 */
namespace PritaRen.Core
{
    public enum ECenterReportAlarmFlag : int
    {
        CR_INH  = 0,
        CR_TONE = 1,
        CR_VIBE = 2,
        Enabled = CR_TONE,
    }
}
