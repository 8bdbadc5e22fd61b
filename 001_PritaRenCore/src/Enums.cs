namespace PritaRen.Core
{

    #region Smart Device Enums

    /// <summary>
    /// Represents the possible SmartDevice pairing states.
    ///
    /// *** Do not change or rearrange; this mirrors the Smart
    ///     Pairing state enum defined in the AWS Micro
    ///     StateMachine
    ///
    /// </summary>
    public enum EBindState : byte
    {
        RFSTATE_BOOT = 0,
        RFSTATE_BINDING,
        RFSTATE_BOUND
    };
    

    #endregion

    #region General Enums

    /// <summary>
    /// The available AWS modes
    /// </summary>
    public enum EAWSMode
    {
        MODE_AWS = 0,
        MODE_CRAB,
        MODE_FRONT,
        MODE_REAR,
        /// <summary>
        /// Holds the number of real modes (4) rather than a mode. It can serve as a bound when
        /// stepping through modes.
        /// </summary>
        MODE_COUNT,
        UseBoth = MODE_AWS, UseRear = MODE_REAR,
    };

    /// <summary>
    /// Represents the different types of DSM protocols used for
    /// SmartDevice pairing.
    ///
    /// *** Do not change or rearrange; this mirrors the Smart
    ///     Pairing Protocols defined in the AWS Micro
    ///     StateMachine
    ///
    /// </summary>
    public enum EBindType : byte
    {
        RF_STAT_NOT_BOUND = 0,
        RF_STAT_DSMR_2_75,
        RF_STAT_DSMR_5_5,
        RF_STAT_DSMR_8_25,
        RF_STAT_DSMR_11,
        RF_STAT_DSMR_13_75,
        RF_STAT_DSMR_16_5,
        RF_STAT_DSMR_19_25 = 8,
        RF_STAT_DSMR_22,

        RF_STAT_DSM_FAILED = 15
    };


    /// <summary>
    /// This mirrors the EButtonPos in AWSMicro software.
    /// </summary>
    public enum EButtonPos
    {
        POS_0 = 0,
        POS_1,
        POS_2,
        POS_3,
        POS_4
    };

    /// <summary>
    /// This mirrors EAWSTrim in AWSMicro, which controls whether
    /// pressing the AWS button toggles next mode or trim.
    /// </summary>
    public enum EAWSTrim : byte
    {
        RW_TRIM_NONE = 0,
        RW_TRIM_FRONT,
        No = RW_TRIM_NONE, Yes = RW_TRIM_FRONT
    };
    #endregion
}
