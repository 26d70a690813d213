// The start for the plug-ins: it does the host application's part and no more. It loads the plug-in
// assemblies, creates and starts each plug-in, raises the host's events, opens the terminal window, then passes
// terminal entries through the host's pre-send event and prints what reached the terminal and the host.
//
// usage: mono PluginHost.exe <plug-in folder or .dll>... [--entries FILE] [--responses FILE] [--api FOLDER]
//        (entries are read from stdin when no file is given; one entry per line; a line that begins with @
//        is something the host does, see HostAction; the host's web API is answered from FOLDER, see ApiFolder)
//        mono PluginHost.exe --module <module .dll> --request FILE --policies FILE   (see ModuleHost)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Service.Data.WCF.Translators;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Container;
using Fenvato.TravelData;
using Newtonsoft.Json;
using FareQuoteDisplay = Fenvato.Smartpoint.Plugins.FareQuoteDisplay.Plugin;

namespace PluginHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Module mode is chosen only when there are exactly six arguments and the first is
            // --module: args[1] is the module file, and --request and --policies may come in
            // either order, since each value is read as the argument right after its flag, e.g.
            // "--module m.dll --policies p.json --request r.json" gives request r.json and
            // policies p.json.
            if (args.Length == 6 && args[0] == "--module")
            {
                return ModuleHost.Run(args[1], args[Array.IndexOf(args, "--request") + 1], args[Array.IndexOf(args, "--policies") + 1]);
            }
            var paths = new List<string>();
            string entriesFile = null;
            // Each flag consumes the argument after it through ++i; every other argument is a
            // plug-in folder or assembly. --responses and --api take effect while parsing, so
            // canned responses and the local API exist before any plug-in is loaded.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--entries") entriesFile = args[++i];
                else if (args[i] == "--responses") HostTerminal.LoadResponses(args[++i]);
                else if (args[i] == "--api") ApiFolder.Serve(args[++i]);
                else paths.Add(args[i]);
            }

            // A folder contributes the .dll files directly inside it and a file path is kept as
            // given; full paths are needed because the resolver below looks for dependencies
            // beside each of these files.
            var dlls = paths.SelectMany(p => Directory.Exists(p) ? Directory.GetFiles(p, "*.dll") : new[] { p }).Select(Path.GetFullPath).ToList();
            // A dependency that fails to load normally is looked up by its simple name in the
            // folder of each listed assembly, first match in list order, e.g. "Newtonsoft.Json,
            // Version=…" becomes Newtonsoft.Json.dll; null leaves the failure to the runtime.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string name = new AssemblyName(e.Name).Name + ".dll";
                string found = dlls.Select(d => Path.Combine(Path.GetDirectoryName(d), name)).FirstOrDefault(File.Exists);
                return found == null ? null : Assembly.LoadFrom(found);
            };
            var assemblies = new List<Assembly>();
            foreach (string dll in dlls)
            {
                try
                {
                    assemblies.Add(Assembly.LoadFrom(dll));
                }
                catch (BadImageFormatException)
                {
                    // Not a .NET assembly.
                }
            }

            // The host events are raised only after every plug-in has been loaded and executed, so
            // a plug-in that hooks them when it starts receives them.
            StandInHost.RunApplication();
            // The callback reports each plug-in type that threw while starting, and the loop
            // reports each one that started; a failure does not stop the others.
            foreach (var plugin in StandInHost.LoadPlugins(assemblies, (type, error) =>
                Console.WriteLine($"plug-in {type.FullName} did not start: {error.GetType().Name}: {error.Message}" +
                    (StandInHost.NeedsWpf(error) ? " (it needs WPF, which does not run here)" : ""))))
            {
                Console.WriteLine($"plug-in {plugin.GetType().FullName} loaded and executed");
            }
            StandInHost.Start();
            StandInHost.Connect();
            // The current terminal window is added to the window list before the creation event is
            // raised, so handlers of that event find it there.
            UIHelper.Instance.SmartTerminalWindows.Add(UIHelper.Instance.CurrentSmartTerminalWindow);
            UIHelper.Instance.RaiseCreateSmartpointWindow(UIHelper.Instance.CurrentSmartTerminalWindow);
            Console.WriteLine("host: plug-ins loaded, Smartpoint ready, terminal connected, terminal window created");
            // IsInitialized is checked first so that Instance is read only once the container
            // exists.
            if (PnrAssistContainer.IsInitialized && PnrAssistContainer.Instance.TryResolve(out IPnrAssistCoreService pnrAssist))
            {
                Console.WriteLine($"host: PnrAssist product authorized: {(pnrAssist.IsAuthorizedPNRAssit ? "yes" : "no (entitlements answer not authorized here, so PnrAssist rules do not apply)")}");
            }
            // Prints whatever startup already sent, output or invoked, before the first entry is
            // read.
            Flush();

            TextReader input = entriesFile != null ? new StreamReader(entriesFile) : Console.In;
            // Files named by @ actions are relative to the entries file's folder, or to the
            // working folder when entries come from stdin.
            string folder = entriesFile != null ? Path.GetDirectoryName(Path.GetFullPath(entriesFile)) : Directory.GetCurrentDirectory();
            string entry;
            while ((entry = input.ReadLine()) != null)
            {
                if (entry.Trim().Length == 0) continue;
                // A host action is split on spaces with empty words dropped, so "@GDS  1G" gives
                // the two words "@GDS" and "1G".
                if (entry.StartsWith("@"))
                {
                    HostAction(entry.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), folder);
                    Flush();
                    continue;
                }
                // An entry counts as handled when a plug-in marked it handled or left no terminal
                // entry to send.
                var result = StandInHost.Enter(entry);
                Console.WriteLine($"entry {entry}: " + (result.Handled || string.IsNullOrEmpty(result.TerminalEntry)
                    ? "handled by a plug-in" : "passed to the host"));
                Flush();
            }
            return 0;
        }

        /// <summary>
        /// What the host does besides passing entries (a file named is read from the entries file's folder):
        /// @SIGNON sign-on PCC [workflow], @BOOKING booking.json (the host's booking file model, segment types by
        /// "$type"), @GDS host system, @COMMAND NAME [key=value ...], @ANSWER Yes|No|OK|Cancel, @CALCULATOR entry.
        /// </summary>
        private static void HostAction(string[] words, string folder)
        {
            // The action name is compared in upper case, so "@signon" works too; the rejoined
            // words are only echoed in the output.
            string action = string.Join(" ", words);
            switch (words[0].ToUpperInvariant())
            {
                case "@SIGNON":
                    // The workflow is optional: a missing fourth word gives null.
                    StandInHost.SignOn(words[1], words[2], words.ElementAtOrDefault(3));
                    StandInHost.Connect(); // the terminal connects as the agent
                    Console.WriteLine($"host {action}: agent {words[1]} signed on at {words[2]}");
                    break;
                case "@BOOKING":
                    // TypeNameHandling.Auto lets each segment's "$type" choose its concrete class
                    // in the booking file.
                    var booking = JsonConvert.DeserializeObject<BookingFile>(File.ReadAllText(Path.Combine(folder, words[1])),
                        new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                    StandInHost.DisplayBooking(booking);
                    Console.WriteLine($"host {action}: booking {booking.RecordLocator} displayed with {booking.Segments.Count} segment(s)");
                    break;
                case "@GDS":
                    // The system name is parsed ignoring case; a name that is not a Gds member
                    // throws.
                    UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds = (Gds)Enum.Parse(typeof(Gds), words[1], true);
                    Console.WriteLine($"host {action}: the terminal's host system is {UIHelper.Instance.CurrentTEControl.Gds}");
                    break;
                case "@COMMAND":
                    // Each word after the command name is split at its first '=' only, so a value
                    // may itself contain '='; a word with no '=' gives a null value, and a
                    // repeated key makes ToDictionary throw.
                    var answer = CoreHelper.Instance.InvokePluginCommand(words[1],
                        words.Skip(2).Select(w => w.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => (object)pair.ElementAtOrDefault(1)));
                    // Collection values other than strings are printed space-separated; strings
                    // are excluded because they are themselves enumerable as characters.
                    Console.WriteLine($"host {action}: answer " + (answer == null ? "none" : string.Join(", ", answer.Select(pair =>
                        $"{pair.Key}={(pair.Value is System.Collections.IEnumerable list && !(pair.Value is string) ? string.Join(" ", list.Cast<object>()) : pair.Value)}"))));
                    break;
                case "@ANSWER":
                    StandInHost.AnswerMessageBoxes(words[1]);
                    Console.WriteLine($"host {action}: the agent answers the message boxes that follow with {words[1]}");
                    break;
                case "@CALCULATOR":
                    Console.WriteLine($"host {action}:");
                    foreach (var display in FareQuoteDisplay.CalculatorEntry(string.Join(" ", words.Skip(1))))
                    {
                        foreach (string line in display.Lines) Console.WriteLine($"  {display.Display.GetType().Name}: {line}");
                    }
                    break;
                default:
                    Console.WriteLine($"host {action}: no such host action");
                    break;
            }
        }

        /// <summary>
        /// How many items of each growing list have been printed: Flush prints only the tail past
        /// these counts and then moves them to the current counts.
        /// </summary>
        private static int sentShown, outputShown, commandsShown, failuresShown, adRequestsShown;

        /// <summary>
        /// RestartRequested as last seen, so the restart line is printed once when it turns true
        /// and not on every later flush.
        /// </summary>
        private static bool restartShown;

        private static void Flush()
        {
            // The ad plug-in asks the ad service on a task of its own: it is given a moment to do so.
            if (CoreHelper.Instance.GetObjectFromGeneralStorage("IsAdvertisementPlugginPresent") != null)
            {
                // Waits at most 500 ms for a request beyond those already printed, and returns as
                // soon as one arrives.
                SpinWait.SpinUntil(() => AdvertisingServiceTranslator.Requests.Count > adRequestsShown, 500);
            }
            // The lock is held while printing and while taking the count, so a request the
            // plug-in's task adds meanwhile is neither skipped nor printed twice.
            lock (AdvertisingServiceTranslator.Requests)
            {
                foreach (object item in AdvertisingServiceTranslator.Requests.Skip(adRequestsShown).SelectMany(r => r.Items))
                {
                    // Each request item is shown by its string properties that are not empty, as
                    // Name=Value pairs.
                    Console.WriteLine("  ad service asked: " + string.Join(" ", item.GetType().GetProperties()
                        .Select(p => (p.Name, Value: p.GetValue(item) as string)).Where(p => !string.IsNullOrEmpty(p.Value)).Select(p => $"{p.Name}={p.Value}")));
                }
                adRequestsShown = AdvertisingServiceTranslator.Requests.Count;
            }
            foreach (string sent in HostTerminal.SentEntries.Skip(sentShown)) Console.WriteLine($"  sent to host: {sent}");
            // Skip comes before the filter, so outputShown counts empty lines too and stays
            // aligned with Output.Count.
            foreach (string line in HostTerminal.Output.Skip(outputShown).Where(l => l.Length > 0)) Console.WriteLine($"  terminal: {line}");
            foreach (string command in CoreHelper.Instance.InvokedCommands.Skip(commandsShown)) Console.WriteLine($"  plug-in command invoked: {command}");
            foreach (string failure in StandInHost.Failures.Skip(failuresShown)) Console.WriteLine($"  plug-in handler failed: {failure}");
            if (CoreHelper.Instance.RestartRequested && !restartShown) Console.WriteLine("  host restart requested by a plug-in");
            restartShown = CoreHelper.Instance.RestartRequested;
            // The counters move only after printing, so each item appears in exactly one flush.
            failuresShown = StandInHost.Failures.Count;
            sentShown = HostTerminal.SentEntries.Count;
            outputShown = HostTerminal.Output.Count;
            commandsShown = CoreHelper.Instance.InvokedCommands.Count;
        }
    }
}
