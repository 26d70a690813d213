// Stand-in for the Hotel Retail library's logging contract.
using System;
using System.Runtime.CompilerServices;

namespace Fenvato.Core.Services
{
    public interface ILoggingService
    {
        bool IsLoggingEnabled { get; }

        void EnableFileLogger();

        void EnableSeqLogger();

        void DisableLogger();

        /// <summary>Logs the message, or the calling member's name when none is given.</summary>
        void LogInfo([CallerMemberName] string message = null);

        void LogError(Exception exception);
    }
}
