// Stand-in for Xamarin.Android's Android.Runtime: Java names of classes, the unhandled-exception event.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    /// <summary>The Java name a class is known by (Fragment.Instantiate finds classes by it).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Constructor)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>Raised on the UI thread for an exception that escapes a message of its loop.</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>True when a handler marked the exception handled.</summary>
        internal static bool Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }

        internal static void Reset() => UnhandledExceptionRaiser = null;
    }
}
