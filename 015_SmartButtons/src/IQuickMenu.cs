/*
 * Contract for a quick-menu item: settable button name, description and command.
 */
namespace SmartButtons
{
    public interface IQuickMenu
    {
        string ButtonName { get; set; }
        string Description { get; set; }
        string QuickCommand { get; set; }
    }
}
