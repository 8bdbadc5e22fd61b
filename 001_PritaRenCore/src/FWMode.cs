/*
 * Firmware state: unknown 0, bootloader 1 or application 2.
 */
namespace PritaRen.Core
{
    public enum FWMode : int
    {
        FW_MODE_UNKNOWN = 0,
        FW_MODE_BOOTLOADER,
        FW_MODE_APP,
        Bootloader = FW_MODE_BOOTLOADER,
    }
}
