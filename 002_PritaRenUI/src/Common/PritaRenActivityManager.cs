/*
 * Holds one static, freely settable Activity reference and has no other logic.
 */
using Android.App;

namespace PritaRen.UI.Common
{
	public static class PritaRenActivityManager
    {
        public static Activity CurrentActivity { get; set; }
    }
}
