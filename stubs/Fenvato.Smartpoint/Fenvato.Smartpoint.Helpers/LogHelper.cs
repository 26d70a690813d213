// Stand-in for the host's log of the shopping services: lines go to standard error.
using System;

namespace Fenvato.Smartpoint.Helpers
{
    public class LogHelper
    {
        public static LogHelper Instance { get; } = new LogHelper();

        public void LogInformation(string message) => Console.Error.WriteLine($"INFO {message}");

        public void LogWarning(string message) => Console.Error.WriteLine($"WARNING {message}");

        public void LogError(Exception exception, string message) => Console.Error.WriteLine($"ERROR {message}: {exception?.Message}");
    }
}
