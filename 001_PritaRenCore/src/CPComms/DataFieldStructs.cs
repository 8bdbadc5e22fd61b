/*
 * Defines the numeric group and subgroup identifiers used to address data fields. GroupId is
 * byte-backed to match IFieldData.GroupId, and a SubGroupId value only has meaning when paired
 * with its group.
 */
namespace PritaRen.Core.CPComms
{
    /// <summary>
    /// Every value must fit in a byte, 0 to 255. Declaration order does not follow numeric order.
    /// </summary>
    public enum GroupId : byte
    {
        SG3_ID_STATUS_INFO = 209,
        SG3_ID_IDENTIFICATION = 208,
        SG3_ID_TXSYS_IDENT = 0xaa,  //170,
        SG3_ID_TXSYS_CONFIG = 0xab,  //171,
        SG3_ID_TXSYS_CALIB = 0xac,  //172,
        SG3_ID_FORWARD_PROGRAMMING = 0xb4,  //180,
        SG3_ID_RFMOD_UPDATE = 185,
    }

    /// <summary>
    /// Values repeat across groups, such as 1 for several members, and also within one group:
    /// SG3_SUBID_TXSYS_RF_MODULE_TYPE and SG3_SUBID_TXSYS_CFG_USER_NAME are both 9. Members with
    /// equal values compare equal, cannot be separate case labels in one switch, and may print
    /// under either name. The enum is int-backed, so it needs a cast to byte for
    /// IFieldData.SubGroupId; the largest value, 128, fits.
    /// </summary>
    public enum SubGroupId
    {
        SG3_SUBID_IDENT_SERIAL_NUMBER = 1,
        SG3_SUBID_IDENT_PARAM_CRC = 2,
        SG3_SUBID_IDENT_PRODUCT_CODE = 3,
        SG3_SUBID_IDENT_FW_MAJOR_VERSION = 4,
        SG3_SUBID_IDENT_FW_MINOR_VERSION = 5,
        SG3_SUBID_IDENT_FW_BUILD_VERSION = 6,
        SG3_SUBID_IDENT_RF_PID = 7,
        SG3_SUBID_IDENT_SYSTEM_REGION = 8,
        SG3_SUBID_IDENT_BOOTLOADER_VERSION = 9,
        SG3_SUBID_IDENT_RF_CODE_VERSION = 10,
        SG3_SUBID_IDENT_SECURITY_SERIAL = 11,
        SG3_SUBID_IDENT_RECORD = 128,

        SG3_SUBID_STAT_BIND_STATUS = 1,
        SG3_SUBID_STAT_BIND_TYPE = 2,
        SG3_SUBID_STAT_CHANNEL_MONITOR_DATA = 3,
        SG3_SUBID_STAT_GLUE_DATA = 4,
        SG3_SUBID_STAT_TRAINER_STATUS = 5,
        SG3_SUBID_STAT_TRAINER_DATA = 6,
        SG3_SUBID_STAT_OUTPUTVALUE = 7,
        SG3_SUBID_STAT_POSITION = 8,
        SG3_SUBID_STAT_CHANNEL_MONITOR_DATA_EX = 9,
        SG3_SUBID_STAT_RUNTIME_MONITOR = 10,
        SG3_SUBID_STAT_SIND_INFO = 11,
        SG3_SUBID_STAT_RF_MODE = 12,
        SG3_SUBID_STAT_PROCESSING_STATE = 13,
        SG3_SUBID_STAT_UI_HEARTBEAT = 14,
        SG3_SUBID_STAT_SCREEN_STATE = 15,

        SG3_SUBID_TXSYS_RF_MODULE_TYPE = 9,
        SG3_SUBID_TXSYS_CFG_IS_ENABLED = 2,
        SG3_SUBID_TXSYS_CFG_STICK_MODE = 7,
        SG3_SUBID_TXSYS_CFG_REGION = 8,
        SG3_SUBID_TXSYS_CFG_USER_NAME = 9,
        SG3_SUBID_TXSYS_CFG_LANGUAGE = 15,


        SG3_SUBID_TXSYS_CFG_RECORD = 128,
        SG3_SUBID_TXSYS_CALIB_IS_CALIBRATED = 1,

        SG3_SUBID_FWDPGM_REQUEST_PAGE = 1,
        SG3_SUBID_FWDPGM_SIMPLE_MESSAGE = 2,
        SG3_SUBID_FWDPGM_RX_CAPABILITIES = 3,

        SG3_SUBID_RFMOD_COMMAND = 1,
        SG3_SUBID_RFMOD_BUILD_UART_RECORD = 2,
        SG3_SUBID_RFMOD_RESET_RADIO = 3,
    }
}
