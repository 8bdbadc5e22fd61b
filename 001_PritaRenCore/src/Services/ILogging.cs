/*
 * Logging at two levels, debug and error, each taking a format string plus params arguments.
 */
namespace PritaRen.Core.Services
{
    public interface ILogging
    {
        void Debug(string format, params object[] objects);
        void Error(string format, params object[] objects);
    }
}
