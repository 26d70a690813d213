// Stand-in for the host's windows: the terminal window contract with its toolbars, and a window the host created.
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartTerminalWindow : ISmartpointWindow
    {
        ObservableCollection<object> Toolbar { get; }
        ObservableCollection<object> LeftToolbar { get; }
        ObservableCollection<object> PnrCustomToolbar { get; }
        ObservableCollection<object> CustomToolbar { get; }
        string SmartWindowID { get; }
        SmartpointUserControl SmartpointUserControl { get; }
        Dispatcher Dispatcher { get; }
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
        /// <summary>The toolbars hold the host's WPF toolbar buttons.</summary>
        public ObservableCollection<object> Toolbar { get; } = new ObservableCollection<object>();
        public ObservableCollection<object> LeftToolbar { get; } = new ObservableCollection<object>();
        public ObservableCollection<object> PnrCustomToolbar { get; } = new ObservableCollection<object>();
        public ObservableCollection<object> CustomToolbar { get; } = new ObservableCollection<object>();
        public string SmartWindowID => Name;
        public SmartpointUserControl SmartpointUserControl { get; set; } = new SmartpointUserControl();
        public Dispatcher Dispatcher => Dispatcher.CurrentDispatcher;
        public dynamic Visibility { get; set; }
        public dynamic WindowStyle { get; set; }
        public dynamic Owner { get; set; }
        public dynamic ResizeMode { get; set; }
        public dynamic SizeToContent { get; set; }
        public dynamic WindowStartupLocation { get; set; }
        public event EventHandler ContentRendered;

        /// <summary>No keys are pressed in a window that is not shown.</summary>
        public event System.Windows.Input.KeyEventHandler PreviewKeyDown
        {
            add { }
            remove { }
        }
        public event EventHandler Loaded;
        public bool Activate() => IsActive = true;
        public bool Focus() => IsActive = true;
        public void Show() => IsShown = true;
        public void Close() => IsClosed = true;
        public bool? ShowDialog() => IsShown = true;
    }

}
