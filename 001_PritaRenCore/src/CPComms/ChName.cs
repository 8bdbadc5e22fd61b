/*
 * Channel name codes 0 through 7, numbered by declaration order with COMMON_CHNAME_INH first.
 */
namespace PritaRen.Core.CPComms
{
    public enum ChName
    {
        COMMON_CHNAME_INH, //0
        COMMON_CHNAME_STR, //1
        COMMON_CHNAME_THR, //2
        COMMON_CHNAME_AX1, //3
        COMMON_CHNAME_AX2, //4
        COMMON_CHNAME_AX3, //5
        COMMON_CHNAME_AX4, //6
        COMMON_CHNAME_AX5  //7
    }
}
