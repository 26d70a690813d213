/*
 * Blocks the caller while, in multi-window layout, the side panel is visible and its header
 * contains "Hotel Availability". A background thread checks this through the dispatcher every 350
 * ms, while a nested dispatcher frame keeps the UI thread pumping until that thread ends.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Fenvato.Smartpoint.Plugin.Helpers
{
	/// <summary>
	/// Provides logic for working with search windows in shell
	/// </summary>
	public static class HotelSearchWindowHelper
	{
		private const string HotelSearchWindowHeaderSign = "Hotel Availability";
		private const int PollInterval = 350;

		/// <summary>
		/// Meant for the UI thread. The nested frame lets the poll's Dispatcher.Invoke calls run; a
		/// plain blocking Join would leave those calls waiting on a thread that never serves them.
		/// </summary>
		public static void WaitForSearchWindowSession()
        {
			if (!SmartpointPropertiesHelper.IsFlexWindows)
				return;

			var sessionThread = new Thread(WaitPoll);

			sessionThread.IsBackground = true;

			sessionThread.Start();

			var nestedFrame = new DispatcherFrame();

			var continuation = Task.Run(() => { sessionThread.Join(); }).ContinueWith(t => nestedFrame.Continue = false);

			Dispatcher.PushFrame(nestedFrame);

			continuation.Wait();
		}

		private static void WaitPoll(object args)
        {
			bool isSidePanelVisible;

			// The loop always sleeps one interval before the first check, so the wait lasts at
			// least 350 ms even when no panel is open.
			do
			{
				Thread.Sleep(PollInterval);

				isSidePanelVisible = false;

				Application.Current.Dispatcher.Invoke(() =>
				{
					isSidePanelVisible = SmartpointPropertiesHelper.IsSidePanelVisible &&
						   SmartpointPropertiesHelper.SidePanelHeader?.IndexOf(HotelSearchWindowHeaderSign, StringComparison.InvariantCultureIgnoreCase) >= 0;
				});
			} while (isSidePanelVisible);
        }
	}
}
