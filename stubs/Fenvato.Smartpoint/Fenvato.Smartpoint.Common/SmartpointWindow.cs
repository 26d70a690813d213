// Stand-in for the host's window contracts: a Smartpoint window, the terminal window and its toolbars.
using System;
using System.Collections.Generic;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartpointWindow
    {
        string Name { get; }
        object Content { get; }
        bool IsActive { get; }
        event EventHandler ContentRendered;
        void Activate();
        void Close();
    }

    public interface ISmartTerminalWindow : ISmartpointWindow
    {
        List<object> LeftToolbar { get; }
        List<object> PnrCustomToolbar { get; }
    }

    /// <summary>A window the host created: it records whether it is shown, active and closed.</summary>
    public class SmartpointWindow : ISmartTerminalWindow
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public object Content { get; set; }
        public bool IsActive { get; set; }
        public bool IsShown { get; set; }
        public bool IsClosed { get; private set; }
        public List<object> LeftToolbar { get; } = new List<object>();
        public List<object> PnrCustomToolbar { get; } = new List<object>();
        public event EventHandler ContentRendered;
        public void Activate() => IsActive = true;
        public void Close() => IsClosed = true;
        public void RaiseContentRendered() => ContentRendered?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The host's window commands.</summary>
    public static class SmartpointCommands
    {
        public static readonly System.Windows.Input.RoutedCommand CloseWindow = new System.Windows.Input.RoutedCommand("CloseWindow", typeof(SmartpointCommands));
    }
}
