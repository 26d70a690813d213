/*
 * Three process DPI awareness levels, from unaware (0) to per-monitor aware (2).
 */
using System.Windows;

namespace SmartButtons.Classes
{
    public enum PROCESS_DPI_AWARENESS
    {
        Process_DPI_Unaware = 0,
        Process_System_DPI_Aware = 1,
        Process_Per_Monitor_DPI_Aware = 2,
    }
}
