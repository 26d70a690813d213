/*
 * Toolbar button that opens a balloon under itself, holding a fresh ListNotifications on each
 * click. The open balloon follows the window when it moves and closes two seconds after the mouse
 * leaves it.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Fenvato.Smartpoint.Controls;



namespace Fenvato.Smartpoint.Plugins.Notifier
{
	public partial class NotificationControl : SmartCustomToolbarButton
	{
		readonly SmartBalloon popupWindow = new SmartBalloon();

		public NotificationControl()
		{
			InitializeComponent();
			Loaded += NotificationControl_Loaded;
			Click += NotificationControl_Click;
		}

		private void NotificationControl_Click(object sender, RoutedEventArgs e)
		{
			// The balloon shows today's last notifications under the button.
			popupWindow.Child = new ListNotifications(popupWindow);
			popupWindow.PlacementTarget = this;
			popupWindow.IsOpen = true;
		}

		private void NotificationControl_Loaded(object sender, RoutedEventArgs e)
		{
			Window.GetWindow(this).LocationChanged += (p, i) =>
			{
				if (popupWindow.IsOpen == true)
				{
					// Clearing IsOpen and then setting it again reopens the balloon, so it is
					// placed against the button's new position.
					popupWindow.ClearValue(Popup.IsOpenProperty);

					popupWindow.IsOpen = true;
				}
			};
			Timekeeper();
		}

		private void Timekeeper()
		{
			DispatcherTimer timer = new DispatcherTimer();
			popupWindow.MouseLeave += delegate (object e, MouseEventArgs i)
			{
                // Two seconds after the mouse leaves, the tick closes the balloon and stops the
                // timer; MouseEnter stops the timer first.
                timer.Interval = new TimeSpan(0, 0, 2);
				timer.Tick += (p, t) =>
				{
					popupWindow.IsOpen = false;
					timer.Stop();
				};
				timer.Start();
			};
			popupWindow.MouseEnter += (e, i) =>
			{
				timer.Stop();
				popupWindow.IsOpen = true;
			};
		}
	}
}
