using System;
using Android.App;

namespace PritaRen.Start
{
    /// <summary>
    /// Does the Android host's part of starting the app: hands the app's assembly to the host stand-in, which
    /// starts the launcher activity, prints the screen whenever it changes and takes one input a line.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            return AndroidHost.Run(typeof(PritaRen.UI.SplashScreenActivity).Assembly, Console.In, Console.Out);
        }
    }
}
