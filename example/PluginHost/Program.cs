// The start for the plug-ins: it does the host application's part and no more. It loads the plug-in
// assemblies, creates and starts each plug-in, raises the host's events, then passes terminal entries
// through the host's pre-send event and prints what reached the terminal and the host.
//
// usage: mono PluginHost.exe <plug-in folder or .dll>... [--entries FILE] [--responses FILE]
//        (entries are read from stdin when no file is given; one entry per line)
//        mono PluginHost.exe --module <module .dll> --request FILE --policies FILE   (see ModuleHost)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Container;

namespace PluginHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 6 && args[0] == "--module")
            {
                return ModuleHost.Run(args[1], args[Array.IndexOf(args, "--request") + 1], args[Array.IndexOf(args, "--policies") + 1]);
            }
            var paths = new List<string>();
            string entriesFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--entries") entriesFile = args[++i];
                else if (args[i] == "--responses") HostTerminal.LoadResponses(args[++i]);
                else paths.Add(args[i]);
            }

            var dlls = paths.SelectMany(p => Directory.Exists(p) ? Directory.GetFiles(p, "*.dll") : new[] { p }).Select(Path.GetFullPath).ToList();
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

            StandInHost.RunApplication();
            foreach (var plugin in StandInHost.LoadPlugins(assemblies, (type, error) =>
                Console.WriteLine($"plug-in {type.FullName} did not start: {error.GetType().Name}: {error.Message}" +
                    (StandInHost.NeedsWpf(error) ? " (it needs WPF, which does not run here)" : ""))))
            {
                Console.WriteLine($"plug-in {plugin.GetType().FullName} loaded and executed");
            }
            StandInHost.Start();
            StandInHost.Connect();
            Console.WriteLine("host: plug-ins loaded, Smartpoint ready, terminal connected");
            if (PnrAssistContainer.IsInitialized && PnrAssistContainer.Instance.TryResolve(out IPnrAssistCoreService pnrAssist))
            {
                Console.WriteLine($"host: PnrAssist product authorized: {(pnrAssist.IsAuthorizedPNRAssit ? "yes" : "no (entitlements answer not authorized here, so PnrAssist rules do not apply)")}");
            }
            Flush();

            TextReader input = entriesFile != null ? new StreamReader(entriesFile) : Console.In;
            string entry;
            while ((entry = input.ReadLine()) != null)
            {
                if (entry.Trim().Length == 0) continue;
                var result = StandInHost.Enter(entry);
                Console.WriteLine($"entry {entry}: " + (result.Handled || string.IsNullOrEmpty(result.TerminalEntry)
                    ? "handled by a plug-in" : "passed to the host"));
                Flush();
            }
            return 0;
        }

        private static int sentShown, outputShown, commandsShown, failuresShown;

        private static void Flush()
        {
            foreach (string sent in HostTerminal.SentEntries.Skip(sentShown)) Console.WriteLine($"  sent to host: {sent}");
            foreach (string line in HostTerminal.Output.Skip(outputShown).Where(l => l.Length > 0)) Console.WriteLine($"  terminal: {line}");
            foreach (string command in CoreHelper.Instance.InvokedCommands.Skip(commandsShown)) Console.WriteLine($"  plug-in command invoked: {command}");
            foreach (string failure in StandInHost.Failures.Skip(failuresShown)) Console.WriteLine($"  plug-in handler failed: {failure}");
            failuresShown = StandInHost.Failures.Count;
            sentShown = HostTerminal.SentEntries.Count;
            outputShown = HostTerminal.Output.Count;
            commandsShown = CoreHelper.Instance.InvokedCommands.Count;
        }
    }
}
