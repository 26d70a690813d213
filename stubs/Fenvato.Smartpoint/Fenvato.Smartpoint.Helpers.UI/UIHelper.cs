// Stand-in for the host's UI helper: the host's windows, toolbars, menus and folders. It holds what the
// host (example or test) and the plug-ins put in it; the host shows nothing here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class UIHelper
    {
        private DirectoryInfo localAppDataFolder;

        public static UIHelper Instance { get; internal set; } = new UIHelper();

        /// <summary>Raised by the host when it opens a new Smartpoint window (the window is the sender).</summary>
        public event EventHandler OnCreateSmartpointWindow;

        public List<ISmartTerminalWindow> SmartTerminalWindows { get; } = new List<ISmartTerminalWindow>();

        public TEControl CurrentTEControl { get; set; } = new TEControl();

        /// <summary>Buttons plug-ins added to the draggable toolbar, and menu items to the Tools menu.</summary>
        public List<object> DraggableToolbarButtons { get; } = new List<object>();

        public List<object> ToolsMenuItems { get; } = new List<object>();

        /// <summary>The host's folder under the user's local application data (a test may point it elsewhere).</summary>
        public DirectoryInfo LocalAppDataFolder
        {
            get => localAppDataFolder ?? (localAppDataFolder = Directory.CreateDirectory(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Fenvato", "Smartpoint")));
            set => localAppDataFolder = value;
        }

        public void AddButtonToDraggableToolbar(ISmartTerminalWindow window, SmartCustomToolbarButton button, bool isSeparatorNeeded) =>
            DraggableToolbarButtons.Add(button);

        public void SetMenuItemInToolsMenu(SmartMenuItem menuItem, UserControl smartpointUserControl) => ToolsMenuItems.Add(menuItem);

        public ISmartDialogWindow CreateNewSmartDialogWindow(string windowId) => new SmartDialogWindow { SmartWindowID = windowId };
    }
}
