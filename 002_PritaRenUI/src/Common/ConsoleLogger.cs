/*
 * Implements ILogging by writing both debug and error messages, formatted with their arguments, to
 * the console, with no difference between the two levels.
 */
using System;
using PritaRen.Core.Services;

namespace PritaRen.UI.Common
{
    class ConsoleLogger : ILogging
    {
        public void Debug(string format, params object[] objects)
        {
            Console.WriteLine(format, objects);
        }

        public void Error(string format, params object[] objects)
        {
            Console.WriteLine(format, objects);
        }
    }
}
