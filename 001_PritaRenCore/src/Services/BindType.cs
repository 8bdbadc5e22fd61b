namespace PritaRen.Core.Services
{
    /// <summary>
    /// Bind values are not contiguous; 0x0F marks a failed bind.
    /// </summary>
    public enum BindType : byte
    {
        NotBound = 0x00,
        Failed = 0x0F,		/* Not documented in cp_bind.h */

        DsmR5ms = 2,
        DsmR11ms = 4,
        Dsm216_5ms = 6,
        DsmR22ms = 9,
        Unknown = NotBound, PWM_5_5ms = DsmR5ms, PWM_11ms = DsmR11ms, AFHDS_OL = Dsm216_5ms, PWM_22ms = DsmR22ms, Nack = 0x0E,
        /* Could be a 14 bit mode if the bind information is within another thread */
    }
}
