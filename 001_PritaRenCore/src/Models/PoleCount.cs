namespace PritaRen.Core.Models
{
    /// <summary>
    /// cp_rpm_calc gear:
    /// A. 0 = none
    /// B. 1 = 2
    /// C. 2 = 4
    /// D. 3 = 6
    /// E. 4 = 8
    /// F. 5 = 10
    /// G. 6 = 12
    /// H. 7 = 14
    /// I. 8 = 16
    /// J. 9 = 18
    /// K. 10 = 20
    /// L. 11 = 22
    /// M. 12 = 24
    /// N. 13 = 26
    /// O. 14 = 28
    /// P. 15 = 30
    /// Q. 16 = 32
    /// </summary>
    public enum PoleCount : int
    {
        /// <summary>
        /// The stored value is half the pole count; for example, F_10 = 5 means 10 poles.
        /// </summary>
        A_None = 0,
        B_2,
        C_4,
        D_6,
        E_8,
        F_10,
        G_12,
        H_14,
        I_16,
        J_18,
        K_20,
        L_22,
        M_24,
        N_26,
        O_28,
        P_30,
        Q_32

    }
}
