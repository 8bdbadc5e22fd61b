// Stand-in for Microsoft.AppCenter (+ .Crashes): there is no service here; errors and their attachments are
// written to the log (standard error).
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>There is no service to reach: Crashes writes to the log without being started.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>Writes the error, its properties and each attachment's text to the log.</summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Console.Error.WriteLine("AppCenter error: " + exception);
            foreach (var property in properties ?? new Dictionary<string, string>()) Console.Error.WriteLine("  " + property.Key + " = " + property.Value);
            foreach (var attachment in attachments ?? new ErrorAttachmentLog[0])
                Console.Error.WriteLine("AppCenter attachment " + attachment.FileName + ":\n" + attachment.Text);
        }
    }

    public class ErrorAttachmentLog
    {
        private ErrorAttachmentLog(string text, string fileName)
        {
            Text = text;
            FileName = fileName;
        }

        public string Text { get; }
        public string FileName { get; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog(text, fileName);
    }
}
