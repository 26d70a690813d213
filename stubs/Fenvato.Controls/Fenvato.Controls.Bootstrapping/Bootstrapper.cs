// Stand-in for the Hotel Retail library's bootstrapper: it sets Caliburn's IoC up with the library's services
// and shows the Hotel Retail shopping window, which is a plain shell here (its views do not exist).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Caliburn.Micro;
using Fenvato.Core.Interfaces.Models;
using Fenvato.Core.Services;
using Fenvato.Core.Services.Interfaces;
using Fenvato.Core.Settings;
using Fenvato.Core.Settings.Interfaces;
using Fenvato.Core.Tracking;
using Fenvato.SmartpointClient.Factories;
using Fenvato.SmartpointClient.Factories.Interfaces;

namespace Fenvato.Controls.Bootstrapping
{
    public enum ApplicationStartupSource
    {
        Standalone,
        Plugin
    }

    public class Bootstrapper
    {
        private readonly SimpleContainer container = new SimpleContainer();

        public Bootstrapper(ApplicationStartupSource startupSource, bool standalone)
        {
            StartupSource = startupSource;
            container.Singleton<ILoggingService, LoggingService>();
            container.Singleton<IHotelRetailStateService, HotelRetailStateService>();
            container.Singleton<IHotelRetailCommandsValidationService, HotelRetailCommandsValidationService>();
            container.Singleton<ISettingsManager, SettingsManager>();
            container.Singleton<IZTokenService, ZTokenService>();
            container.Singleton<IDesktopFactory, DesktopFactory>();
            container.Singleton<IConversionFactory, ConversionFactory>();
            container.Singleton<IStatisticTrackingService, StatisticTrackingService>();
            IoC.GetInstance = container.GetInstance;
            IoC.GetAllInstances = type => container.GetAllInstances(type, null);
            IoC.BuildUp = container.BuildUp;
        }

        public event EventHandler<CancelEventArgs> ShellClosed;

        public event Action SearchFormOpen;

        public event Action<string> SmartpointTerminalMessageShow;

        public ApplicationStartupSource StartupSource { get; }

        /// <summary>The shopping window; null until it is first shown.</summary>
        public HotelRetailShell Shell { get; private set; }

        public bool IsShellOpen => Shell != null;

        /// <summary>The shopping window's handle: no window exists here.</summary>
        public IntPtr TmcGuiWindowMainWindowHandle => IntPtr.Zero;

        public void ShowShell(IDictionary<string, object> settings) => Shell = new HotelRetailShell { Settings = settings, LaunchParameters = (LaunchParameters)settings["LaunchParameters"] };

        public void ActivateShell(LaunchParameters launchParameters)
        {
            Shell.LaunchParameters = launchParameters;
            Shell.IsMinimized = false;
        }

        public void MinimizeShell()
        {
            if (Shell != null) Shell.IsMinimized = true;
        }
    }

    public class HotelRetailShell
    {
        public IDictionary<string, object> Settings { get; set; }

        /// <summary>The search the window runs: the latest launch.</summary>
        public LaunchParameters LaunchParameters { get; set; }

        public bool IsMinimized { get; set; }
    }
}
