// Stand-in for the host's PnrAssist status manager: the stack of open form windows and whether PnrAssist is
// active (no form minimized). The host (example or test) changes Active; ActiveChanged is raised then.
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Common;

namespace Fenvato.SmartpointPro.Business.Managers
{
    public class PnrAssistStatusManager
    {
        private readonly List<ISmartpointWindow> windows = new List<ISmartpointWindow>();
        private bool active = true;

        public event EventHandler ActiveChanged;

        public bool Active
        {
            get => active;
            set
            {
                active = value;
                ActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int MinimizedWindowsCount { get; set; }

        public object Menu { get; private set; }

        public bool Contains(ISmartpointWindow window) => windows.Contains(window);

        public void Push(ISmartpointWindow window) => windows.Add(window);

        public void SetUpMinimizingCommand(ISmartpointWindow window)
        {
        }

        public void Enable(object menu) => Menu = menu;
    }
}
