using System.Windows;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Gets or sets the segment number.
        /// </summary>
        /// <value>The segment number.</value>
        public static int SegmentNumber { get; set; }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Application.Startup"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.StartupEventArgs"/> that contains the event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Shutdown and abort if argument is missing
            if (e.Args.Length == 0)
            {
                // Initialize the shutdonw mode for the application
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                // Shutdown with error code
                Application.Current.Shutdown(-1);
                // This return skips base.OnStartup, so no window opens and the process exits with
                // -1.
                return;
            }

            int _segmentNumber = -1;

            // A non-numeric first argument still starts the app, with SegmentNumber set to -1. Any
            // further arguments are ignored.
            if (int.TryParse(e.Args[0], out _segmentNumber))
            {
                SegmentNumber = _segmentNumber;
            }
            else
            {
                SegmentNumber = -1;
            }

            base.OnStartup(e);
        }
    }
}
