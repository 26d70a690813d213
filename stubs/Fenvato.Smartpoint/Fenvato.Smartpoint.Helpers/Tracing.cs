// Stand-in for the host's trace log: errors go to standard error, verbose lines to the trace listeners.
using System;

namespace Fenvato.Smartpoint.Helpers
{
    public static class Tracing
    {
        public static void LogError(Exception exception, string message, params object[] details)
        {
            Console.Error.WriteLine($"ERROR {message}: {exception?.Message}");
        }

        public static void LogWarning(string message) => Console.Error.WriteLine($"WARNING {message}");

        public static void LogInformation(string message)
        {
            Console.Error.WriteLine($"INFO {message}");
        }

        public static void LogVerbose(string message) => System.Diagnostics.Trace.WriteLine(message);
    }
}
