/*
 * Holds five short mode values that start at the CP_DMODE defaults, alongside several sets of
 * named short constants, and can duplicate itself so that later changes to one instance leave the
 * other unchanged.
 */
namespace PritaRen.Core.Models;

public class DModeOutput
{
    public const short CP_AIR_MODE_1 = 2047;
    public const short CP_AIR_MODE_2 = 0;
    public const short CP_AIR_MODE_3 = -2047;
    public const short CP_AIR_MODE_4 = 2558;
    public const short CP_AIR_MODE_5 = 1535;
    public const short CP_AIR_MODE_6 = 1023;
    public const short CP_AIR_MODE_7 = 511;
    public const short CP_AIR_MODE_8 = -511;
    public const short CP_AIR_MODE_9 = -1023;
    public const short CP_AIR_MODE_10 = -1535;

    public const short CP_DMODE_1 = 2047;
    public const short CP_DMODE_2 = 0;
    public const short CP_DMODE_3 = -2047;
    public const short CP_DMODE_4 = 1023;
    public const short CP_DMODE_5 = -1023;

    public const short SLT_DMODE_1 = -1535;
    public const short SLT_DMODE_2 = -511;
    public const short SLT_DMODE_3 = 511;
    public const short SLT_DMODE_4 = 1535;
    public const short SLT_DMODE_5 = 1023;
    
    public short Mode1 { get; set; } = CP_DMODE_1;
    /// <summary>
    /// With no initializer this starts at 0, which matches CP_DMODE_2, so a default instance holds
    /// CP_DMODE_1 through CP_DMODE_5 in order.
    /// </summary>
    public short Mode2 { get; set; }
    public short Mode3 { get; set; } = CP_DMODE_3;
    public short Mode4 { get; set; } = CP_DMODE_4;
    public short Mode5 { get; set; } = CP_DMODE_5;
    
    public DModeOutput() { }
    
    /// <summary>
    /// Values are stored exactly as passed, with no range check against the named constants.
    /// </summary>
    public DModeOutput(short mode1, short mode2, short mode3, short mode4, short mode5)
    {
        Mode1 = mode1;
        Mode2 = mode2;
        Mode3 = mode3;
        Mode4 = mode4;
        Mode5 = mode5;
    }
    
    /// <summary>
    /// All five fields are shorts, so the new instance shares no state with this one.
    /// </summary>
    public DModeOutput Copy()
    {
        return new DModeOutput(Mode1, Mode2, Mode3, Mode4, Mode5);
    }
}
