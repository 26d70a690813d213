// Stand-in for the host's history button of a multi-window terminal toolbar (WPF button with a menu).
namespace Fenvato.Smartpoint.Controls.MultiWindow.SmartTileViewButtons
{
    public class HistoryTerminalButton : SmartToolbarButtonBase
    {
    }
}
