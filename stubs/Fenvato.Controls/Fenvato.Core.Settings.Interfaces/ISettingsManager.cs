// Stand-in for the Hotel Retail library's settings manager contract.
namespace Fenvato.Core.Settings.Interfaces
{
    public interface ISettingsManager
    {
        string Environment { get; }

        void Init();
    }
}
