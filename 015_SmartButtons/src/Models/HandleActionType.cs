using System.ComponentModel;
using SmartButtons.Classes;

namespace SmartButtons.Models
{
    /// <summary>
    /// The enum types of action  that can be performed after the script has been executed
    /// </summary>
    public enum HandleActionType
    {
        [Description("Pass on to Smartpoint")]
        [ToolTip("After script is executed send the\ntriggering coomand to host")]
        DontHandle,
        [Description("Intercept with Smart Button")]
        [ToolTip("After script is executed intercept the terminal\ncommand and do not send it to host")]
        HandleAlways,
        [Description("Intercept if variable found")]
        [ToolTip("After script is executed check if below variable\nis in the script and if yes then intercept the teriminal\ncommand and do not send it to host")]
        HandleConditionally
    };
}
