// Stand-in for the host's terminal command helpers.
namespace Fenvato.SmartpointPro.Framework.Extensions
{
    public static class CommandsExtensions
    {
        /// <summary>The entry without the ";;" marks that PnrAssist commands carry.</summary>
        public static string CleanSemiColons(this string command) => command?.Replace(";;", string.Empty);
    }
}
