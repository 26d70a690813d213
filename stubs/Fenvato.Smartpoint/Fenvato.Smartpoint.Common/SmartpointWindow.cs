// Stand-in for the host's windows: the terminal window contract with its toolbars, and a window the host created.
using System;
using System.Collections.ObjectModel;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartTerminalWindow : ISmartpointWindow
    {
        ObservableCollection<object> Toolbar { get; }
        ObservableCollection<object> LeftToolbar { get; }
        ObservableCollection<object> PnrCustomToolbar { get; }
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
        public object ResizeMode { get; set; }
        public object SizeToContent { get; set; }
        public object Owner { get; set; }
        public object WindowStartupLocation { get; set; }
        /// <summary>The toolbars hold the host's WPF toolbar buttons.</summary>
        public ObservableCollection<object> Toolbar { get; } = new ObservableCollection<object>();
        public ObservableCollection<object> LeftToolbar { get; } = new ObservableCollection<object>();
        public ObservableCollection<object> PnrCustomToolbar { get; } = new ObservableCollection<object>();
        public event EventHandler ContentRendered;
        public bool Activate() => IsActive = true;
        public void Close() => IsClosed = true;
        public bool? ShowDialog() => IsShown = true;
        public void RaiseContentRendered() => ContentRendered?.Invoke(this, EventArgs.Empty);
    }

}
