// Stand-in for the Hotel Retail library's logger: off until enabled; the file logger writes HotelRetail.log in the
// temp folder, the Seq logger (a remote log server) writes to standard error.
using System;
using System.IO;

namespace Fenvato.Core.Services
{
    public class LoggingService : ILoggingService
    {
        private Action<string> write;

        public bool IsLoggingEnabled => write != null;

        public void EnableFileLogger() => write = line => File.AppendAllText(Path.Combine(Path.GetTempPath(), "HotelRetail.log"), line + Environment.NewLine);

        public void EnableSeqLogger() => write = line => Console.Error.WriteLine("[seq] " + line);

        public void DisableLogger() => write = null;

        public void LogInfo(string message = null) => write?.Invoke($"{DateTime.Now:O} INFO {message}");

        public void LogError(Exception exception) => write?.Invoke($"{DateTime.Now:O} ERROR {exception}");
    }
}
