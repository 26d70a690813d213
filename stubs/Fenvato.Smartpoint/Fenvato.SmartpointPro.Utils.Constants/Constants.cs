// Stand-in for the host's PnrAssist constants: the [VARIABLE] pattern of PnrAssist commands and the e-mail pattern.
using System.Text.RegularExpressions;

namespace Fenvato.SmartpointPro.Utils.Constants
{
    public static class Constants
    {
        public static readonly Regex PnrAssistVariableRegx = new Regex(@"\[[^\[\]]+\]", RegexOptions.Compiled);

        public static readonly Regex EmailValidationRegex = new Regex(@"^[\w.+-]+@[\w-]+(\.[\w-]+)+$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    }
}
