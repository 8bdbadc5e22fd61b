namespace PritaRen.Core.Models
{
    /// <summary>
    /// Values are positional; adding a member anywhere except at the end shifts every stored value
    /// after it.
    /// </summary>
    public enum Receiver : int
    {
        //As you add new receivers:
        //  1. add logic to truncate2CHReceiverName
        //  2. Check the logic for the receivers that are supported for 2CH too.
        //  3. add logic to GetContoller
        SR210 = 0,
        SR2000_2CHMode,
        SR2000_3CHMode,
        SR2010_2CHMode,
        SR2010_3CHMode,
        SR2100_2CHMode,
        SR2100_3CHMode,
        SR310,
        SR410,
        SR415,
        MR4000,
        SR4000T_Telemetry,
        SR4000T_2CHMode, //safe mode
        SR6000T_Telemetry,
        SR6000T_2CHMode,
        SR4210,
        SR4220,
        SRS6000,
        S6240RX_2CH,
        SR3000,
        SR3100,
        SR3520,
        SR215,
        SR315,
        SR515,
        SR6100AT_Telemetry,
        SR6100AT_2CHMode,
        SR315_2CHMode,
        SR515_2CHMode,
        SR6110AT_Telemetry,
        SR6110AT_2CHMode,
        SR6200AT_Telemetry,
        SR6200AT_2CHMode
    }
}
