/*
 * Status codes: 0 for success and a negative value for each failure, in groups: general errors -1
 * to -10, file checks -11 to -16, write and erase -17 and -18, image and address checks -19 to
 * -21, and no response -22.
 */
namespace PritaRen.Core
{
    public enum SG3ERR : int
    {
        SG3ERR_SUCCESS = 0,
        SG3ERR_INVALID_PARAMETES = -1,
        SG3ERR_NOT_INITIALIZED = -2,
        SG3ERR_UNKNOWN_ERROR = -3,
        SG3ERR_NO_RESOURCES = -4,
        SG3ERR_DATA_RECEIVE_ERROR = -5,
        SG3ERR_TIMEOUT = -6,
        SG3ERR_UNKNOWN_FIELD = -7,
        SG3ERR_WRITE_TO_READ_ONLY = -8,
        SG3ERR_OPERATION_FAILED = -9,
        SG3ERR_NOT_SUPPORTED = -10,

        SG3ERR_NOT_SAX_FILE = -11,
        SG3ERR_CORRUPTED_SAX_FILE = -12,
        SG3ERR_TRUNCATED_SAX_FILE = -13,
        SG3ERR_INVALID_SAX_FILE_VERSION = -14,
        SG3ERR_INVALID_SAX_FILE_SERIAL = -15,
        SG3ERR_INVALID_PRODUCT_CODE = -16,

        SG3ERR_WRITE_FAILED = -17,
        SG3ERR_ERASE_FAILED = -18,

        SG3ERR_BAD_APP_CRC = -19,
        SG3ERR_BAD_ERASE_ADDRESS = -20,
        SG3ERR_BAD_WRITE_ADDRESS = -21,

        SG3ERR_NO_RESPONSE = -22,

    }
}
