/*
 * Keeps one process-wide map from each Smartpoint window to its ButtonsVm, reached only through
 * static members. Lookups by window return null for unknown windows. The button collections are
 * read from whichever entry the dictionary yields first. Refresh asks every registered ButtonsVm
 * to reload its buttons.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SmartButtons.Classes;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;

namespace SmartButtons.ViewModels
{
    internal sealed class WindowsContext
    {
        private static WindowsContext instance = new WindowsContext();

        private Dictionary<ISmartpointWindow, ButtonsVm> windowsButtonMap;

        /// <summary>
        /// The constructor is internal, yet every static member works on the single instance
        /// created in the field.
        /// </summary>
        internal WindowsContext()
        {
            this.windowsButtonMap = new Dictionary<ISmartpointWindow, ButtonsVm>();
        }

        private static ButtonsVm FirstOrDefaultButtonViewModel()
        {
            // Returns null when no window is registered, so the collection properties below also
            // yield null.
            if (instance.windowsButtonMap.Count > 0)
            {
                return instance.windowsButtonMap.FirstOrDefault().Value;
            }

            return null;
        }

        internal static void Add(ISmartpointWindow window, ButtonsVm buttonsVm)
        {
            // Dictionary.Add throws if the window is already registered. Callers can check
            // ContainsKey first.
            WindowsContext.instance.windowsButtonMap.Add(window, buttonsVm);
        }

        internal static SmartCommandToolbarButton GetSmartButtonToolBarFor(ISmartpointWindow window)
        {
            if (!WindowsContext.instance.windowsButtonMap.ContainsKey(window))
            {
                return null;
            }

            return WindowsContext.instance.windowsButtonMap[window].SmartButtonContext;
        }

        internal static bool ContainsKey(ISmartpointWindow window)
        {
            return WindowsContext.instance.windowsButtonMap.ContainsKey(window);
        }

        public static System.Collections.ObjectModel.ObservableCollection<MagicButton> OfficeButtonsCollection => FirstOrDefaultButtonViewModel()?.OfficeButtonsCollection;

        public static System.Collections.ObjectModel.ObservableCollection<MagicButton> PersonalButtonsCollection => FirstOrDefaultButtonViewModel()?.PersonalButtonsCollection;

        internal static ICollectionView PersonalItems => FirstOrDefaultButtonViewModel()?.PersonalItems;

        internal static ICollectionView OfficeItems => FirstOrDefaultButtonViewModel()?.OfficeItems;

        internal static void Refresh()
        {
            // Each registered window's view model reloads in turn, in dictionary order.
            foreach (var buttonsVm in WindowsContext.instance.windowsButtonMap.Values)
                buttonsVm.InternalAddSmartButtons(true);
        }
    }
}
