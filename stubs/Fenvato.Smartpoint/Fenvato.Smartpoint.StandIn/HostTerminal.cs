// Stand-in for the host's terminal: records what plug-ins put in it and every entry sent to the host,
// and answers an entry from the responses that the example or a test supplied (empty otherwise).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Fenvato.Smartpoint.StandIn
{
    public static class HostTerminal
    {
        /// <summary>Text that plug-ins put in the terminal.</summary>
        public static List<string> Output { get; } = new List<string>();

        /// <summary>Entries sent to the host, in order.</summary>
        public static List<string> SentEntries { get; } = new List<string>();

        /// <summary>The host's reply for an entry.</summary>
        public static Dictionary<string, string> Responses { get; } = new Dictionary<string, string>();

        public static string Send(string entry)
        {
            SentEntries.Add(entry);
            return Responses.TryGetValue(entry, out string response) ? response : string.Empty;
        }

        /// <summary>Reads replies from a file: a line "&gt; ENTRY" starts the reply to ENTRY, the lines after it are the reply.</summary>
        public static void LoadResponses(string file)
        {
            string entry = null;
            var reply = new StringBuilder();
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.StartsWith("> "))
                {
                    if (entry != null) Responses[entry] = reply.ToString().TrimEnd('\r', '\n');
                    entry = line.Substring(2);
                    reply.Clear();
                }
                else
                {
                    reply.AppendLine(line);
                }
            }
            if (entry != null) Responses[entry] = reply.ToString().TrimEnd('\r', '\n');
        }

        internal static void Clear()
        {
            Output.Clear();
            SentEntries.Clear();
            Responses.Clear();
        }
    }
}
