// Stand-in for the host's terminal window commands: focus the current terminal, open a new terminal tab.

namespace Fenvato.Smartpoint.Helpers.UI
{
    public static class GoToCurrentTE
    {
        public static void Execute(object parameter, object target) => UIHelper.Instance.SetFocusToCurrentTEControl();
    }

    public static class NewTerminalTab
    {
        /// <summary>Tabs opened (the host opens a terminal tab for each).</summary>
        public static int OpenedTabs { get; private set; }

        public static void Execute(object parameter, object target) => OpenedTabs++;
    }
}
