// Stand-in for the host's shopping settings of the agent.
namespace Fenvato.Smartpoint.CommonLibrary.Helpers
{
    public static class SettingsHelper
    {
        /// <summary>Ask the agent before filing fares of several passenger types separately.</summary>
        public static bool ShowPromptForMultiPtcFareFiling { get; set; } = true;
    }
}
