/*
 * Drive modes as a five-bit mask and as indices 0 to 4; index n matches bit 1 << n, so Rock is
 * index 2 and flag 0x04.
 */
using System;

namespace PritaRen.Core
{
    [Flags]
    public enum EDriveModeFlags : byte
    {
        DMODE_0_ACTIVE = 0x01,
        DMODE_1_ACTIVE = 0x02,
        DMODE_2_ACTIVE = 0x04,
        DMODE_3_ACTIVE = 0x08,
        DMODE_4_ACTIVE = 0x10,
        /// <summary>
        /// 0x1F has all five mode bits set.
        /// </summary>
        DMODE_ALL_ACTIVE = 0x1F,
        Normal = DMODE_0_ACTIVE, Sport = DMODE_1_ACTIVE, Rock = DMODE_2_ACTIVE, Snow = DMODE_3_ACTIVE, Stunt = DMODE_4_ACTIVE,
    }

    public enum EDriveMode : byte
    {
        DMODE_0 = 0,
        DMODE_1 = 1,
        DMODE_2 = 2,
        DMODE_3 = 3,
        DMODE_4 = 4,
        Normal = DMODE_0, Sport = DMODE_1, Rock = DMODE_2, Snow = DMODE_3, Stunt = DMODE_4,
    }
}
