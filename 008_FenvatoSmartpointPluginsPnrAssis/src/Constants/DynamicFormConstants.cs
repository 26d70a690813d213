/*
 * Global layout defaults for the dynamic form: the main window width, default control and group
 * heights, and a left-only control margin.
 */
using System.Windows;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation
{
    public static class DynamicFormConstants
    {
        public static double MainWindowWidth = 800;
        public static double ControlDefaultHeight = 25;
        public static double GroupDefaultHeight = 25; 
        public static Thickness ControlDefaultMargin = new Thickness(15, 0, 0, 0);
    }
}
