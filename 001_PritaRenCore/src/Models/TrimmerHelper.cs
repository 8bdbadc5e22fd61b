/*
 * Classifies Trimmer values. IsButton and IsTrimmer are extension methods, while IsReversed has to
 * be called as TrimmerHelper.IsReversed.
 */
namespace PritaRen.Core.Models
{
    public static class TrimmerHelper
    {
        public static bool IsButton(this Trimmer trimmer)
        {
            switch (trimmer)
            {
                case Trimmer.EButton:
                case Trimmer.HButton:
                case Trimmer.LeftButton:
                case Trimmer.RightButton:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsTrimmer(this Trimmer trimmer)
        {
            // Integer division rounds the value down to an even number, so an odd value counts as
            // the even member just below it: 7 becomes 6. This relies on each Norm member having
            // an even value, with its partner one above it.
            Trimmer normal = (Trimmer)(((int)trimmer / 2) * 2);
            switch (normal)
            {
                case Trimmer.ATrimmerNorm:
                case Trimmer.BTrimmerNorm:
                case Trimmer.CTrimmerNorm:
                case Trimmer.DTrimmerNorm:
                case Trimmer.FTrimmerNorm:
                case Trimmer.GTrimmerNorm:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsReversed(Trimmer trimmer)
        {
            // An odd value means reversed. A negative value gives a remainder of -1 or 0, so it is
            // never reported as reversed.
            return ((int)trimmer % 2) == 1;
        }
    }
}
