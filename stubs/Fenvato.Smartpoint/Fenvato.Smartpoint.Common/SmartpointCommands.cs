// Stand-in for the host's screen commands: the host's own screens (the hotel search form) do not exist here.
namespace Fenvato.Smartpoint.Common
{
    public static class SmartpointCommands
    {
        public static HostScreenCommand HotelAvailabilitySearchCommand { get; } = new HostScreenCommand();
    }

    public class HostScreenCommand
    {
        public void Execute(object parameter, TEControl target)
        {
        }
    }
}
