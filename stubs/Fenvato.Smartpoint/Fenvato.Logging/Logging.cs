// Stand-in for the host's logging library: writes to standard error.
using System;

namespace Fenvato.Logging
{
    public enum LoggerType
    {
        Smartpoint,
        Trace,
        NLog,
        File
    }

    public interface ILogger
    {
        void LogError(Exception exception, string message);
    }

    public class TraceLogger : ILogger
    {
        private readonly LoggerType type;

        public TraceLogger(LoggerType type)
        {
            this.type = type;
        }

        public void LogError(Exception exception, string message) => Console.Error.WriteLine($"{type} ERROR {message}: {exception?.Message}");
    }
}
