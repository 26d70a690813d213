using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Fenvato.Smartpoint.Plugin.Helpers
{
    /// <summary>
    /// The host has no binding redirects for a plug-in: a request for any version of an assembly is answered
    /// with the one already loaded, else with the one shipped beside the plug-in.
    /// </summary>
    public static class AssemblyRedirectHelper
    {
        private static bool enabled;

        public static void Enable()
        {
            if (enabled)
            {
                return;
            }

            enabled = true;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var name = new AssemblyName(args.Name).Name;
                var beside = Path.Combine(Path.GetDirectoryName(typeof(AssemblyRedirectHelper).Assembly.Location), name + ".dll");
                return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name)
                    ?? (File.Exists(beside) ? Assembly.LoadFrom(beside) : null);
            };
        }
    }
}
