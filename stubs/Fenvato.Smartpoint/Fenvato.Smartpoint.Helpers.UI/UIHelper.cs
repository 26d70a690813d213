// Stand-in for the host's UI helper: the current terminal window and what is shown in it.
using System;
using System.Windows.Documents;
using Fenvato.Smartpoint.Controls;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class UIHelper
    {
        public static UIHelper Instance { get; internal set; } = new UIHelper();

        public TEControl CurrentTEControl { get; set; } = new TEControl();

        public void ShowExceptionDialog(Exception exception)
        {
            Tracing.LogError(exception, "exception dialog");
        }

        /// <summary>Shows <paramref name="content"/> in the terminal, in place of what was there when <paramref name="replace"/>.</summary>
        public void SetTerminalContent(TEControl terminal, Block content, bool replace)
        {
            if (replace)
            {
                terminal.TerminalRTB.Document.Blocks.Clear();
            }
            terminal.TerminalRTB.Document.Blocks.Add(content);
        }
    }
}
