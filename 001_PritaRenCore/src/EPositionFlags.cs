/*
 * Five positions as bits 0x01 to 0x10; 0x1f sets all five, and High is 0x02.
 */
using System;

namespace PritaRen.Core
{
    [Flags]
    public enum EPositionFlags : byte
    {
        POS_0_ACTIVE = 0x01,
        POS_1_ACTIVE = 0x02,
        POS_2_ACTIVE = 0x04,
        POS_3_ACTIVE = 0x08,
        POS_4_ACTIVE = 0x10,
        POS_ALL_ACTIVE = 0x1f,
        High = POS_1_ACTIVE,
    }
}
