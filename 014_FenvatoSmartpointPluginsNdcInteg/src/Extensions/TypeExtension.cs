/*
 * Returns the file version from the version resource of the assembly file that defines the given
 * type, read from disk, rather than the assembly's own version.
 */
using System;
using System.Reflection;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions
{
    public static class TypeExtension
    {

        public static string GetAssemblyVersion(this Type type)
        {
            var assembly = type.Assembly;

            var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
            return fileVersionInfo.FileVersion;
            
        }
    }
}
