// Stand-in for the host's screen commands: the host's own screens (the hotel search form) do not exist here;
// CloseWindow closes the window it is raised in.
using System.Windows.Input;

namespace Fenvato.Smartpoint.Common
{
    public static class SmartpointCommands
    {
        // Held as object so that the class loads without WPF.
        private static object closeWindow;

        public static HostScreenCommand HotelAvailabilitySearchCommand { get; } = new HostScreenCommand();

        public static RoutedCommand CloseWindow => (RoutedCommand)(closeWindow ?? (closeWindow = new RoutedCommand("CloseWindow", typeof(SmartpointCommands))));
    }

    public class HostScreenCommand
    {
        public void Execute(object parameter, TEControl target)
        {
        }
    }
}
