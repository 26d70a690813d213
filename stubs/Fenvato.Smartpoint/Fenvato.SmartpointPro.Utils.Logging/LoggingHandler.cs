// Stand-in for the host's logging handler: writes to standard error.
using System;

namespace Fenvato.SmartpointPro.Utils.Logging
{
    public enum LogLevel
    {
        Information,
        Warning,
        Error
    }

    public interface ILoggingHandler
    {
        void Log(LogLevel level, string message);

        void Log(Exception exception);

        void Log(Exception exception, string message);
    }

    public class LoggingHandler : ILoggingHandler
    {
        public void Log(LogLevel level, string message) => Console.Error.WriteLine($"{level.ToString().ToUpperInvariant()} {message}");

        public void Log(Exception exception) => Console.Error.WriteLine($"ERROR {exception}");

        public void Log(Exception exception, string message) => Console.Error.WriteLine($"ERROR {message}: {exception}");
    }
}
