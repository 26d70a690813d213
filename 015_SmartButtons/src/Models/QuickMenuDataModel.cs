/*
 * A plain IQuickMenu that holds only a button name, description and quick command.
 */
namespace SmartButtons.Models
{
    internal class QuickMenuDataModel : IQuickMenu
    {
        public string ButtonName { get; set; }
        public string Description { get; set; }
        public string QuickCommand { get; set; }
    }
}
