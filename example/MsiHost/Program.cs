// The start for the installer's custom actions: it does the Windows Installer's part and no more. Like the
// installer, it runs the action in its own application domain whose configuration is the action's
// CustomAction.config, gives it a session holding the properties and CustomActionData passed on the command
// line, and prints the action's result, its log, the messages it showed and its properties (those it changed as "set").
//
// usage: mono MsiHost.exe <ActionName> [PROPERTY=value]... [--data KEY=value]...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Fenvato.Smartpoint.WiX.CustomActions;
using Microsoft.Deployment.WindowsInstaller;

namespace MsiHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: MsiHost.exe <ActionName> [PROPERTY=value]... [--data KEY=value]...");
                return 2;
            }

            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                var setup = new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = Path.Combine(folder, "CustomAction.config") };
                return AppDomain.CreateDomain("CustomAction", null, setup).ExecuteAssembly(Assembly.GetExecutingAssembly().Location, args);
            }

            MethodInfo action = typeof(CustomActionHelper).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == args[0] && m.GetCustomAttribute<CustomActionAttribute>() != null);
            if (action == null)
            {
                Console.WriteLine($"no custom action named {args[0]}");
                return 2;
            }

            var session = new Session();
            for (int i = 1; i < args.Length; i++)
            {
                bool data = args[i] == "--data";
                string[] pair = args[data ? ++i : i].Split(new[] { '=' }, 2);
                if (data) session.CustomActionData[pair[0]] = pair[1];
                else session[pair[0]] = pair[1];
            }

            var before = new Dictionary<string, string>(session.Properties);
            string result;
            try
            {
                result = action.Invoke(null, new object[] { session }).ToString();
            }
            catch (TargetInvocationException e)
            {
                result = $"threw {e.InnerException.GetType().Name}: {e.InnerException.Message}";
            }

            Console.WriteLine($"{action.DeclaringType.Name}.{action.Name}: {result}");
            Console.WriteLine("log:");
            session.LogLines.ForEach(line => Console.WriteLine("  " + line));
            foreach (var message in session.Messages)
            {
                Console.WriteLine($"message ({message.Key}): {message.Value}");
            }

            foreach (var property in session.Properties)
            {
                Console.WriteLine($"property{(before.TryGetValue(property.Key, out var old) && old == property.Value ? "" : " set")}: {property.Key}={property.Value}");
            }

            return 0;
        }
    }
}
