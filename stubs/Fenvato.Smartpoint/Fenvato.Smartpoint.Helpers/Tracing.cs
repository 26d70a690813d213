// Stand-in for the host's trace log: writes to standard error.
using System;

namespace Fenvato.Smartpoint.Helpers
{
    public static class Tracing
    {
        public static void LogError(Exception exception, string message)
        {
            Console.Error.WriteLine($"ERROR {message}: {exception?.Message}");
        }

        public static void LogWarning(string message) => Console.Error.WriteLine($"WARNING {message}");

        public static void LogInformation(string message)
        {
        }
    }
}
