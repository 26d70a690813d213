/*
 * Reads UI state that is not publicly exposed by using reflection on the UIHelper objects. The
 * static constructor resolves property handles from the runtime types of the current UIHelper
 * objects. The side-panel view model's handles are looked up lazily, from the first non-null model
 * seen. Each getter falls back to false, null or an empty string when a handle, object or value is
 * missing.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.Plugin.Helpers
{
    public static class SmartpointPropertiesHelper
    {
		#region Fields

		private static PropertyInfo isMultiWindowLayoutProperty;
		private static PropertyInfo leftToolbarProperty;
		private static PropertyInfo sidePanelViewModelProperty;
		private static PropertyInfo isSidePanelVisibleProperty;
		private static PropertyInfo sidePanelHeaderProperty;

		#endregion

		#region ctor

		/// <summary>
		/// Runs on first use of the class. CurrentSmartTerminalWindow and
		/// CurrentSmartpointUserControl must be non-null then, because GetType is called on them.
		/// </summary>
		static SmartpointPropertiesHelper()
		{
			isMultiWindowLayoutProperty = UIHelper.Instance.GetType()
				.GetProperty("IsMultiWindowLayout", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

			leftToolbarProperty = UIHelper.Instance.CurrentSmartTerminalWindow.GetType()
				.GetProperty("LeftToolbar", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

			// The view model property is non-public, hence the NonPublic binding flag.
			sidePanelViewModelProperty = UIHelper.Instance.CurrentSmartpointUserControl.GetType()
				.GetProperty("SidePanelViewModel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			isSidePanelVisibleProperty = null;
			sidePanelHeaderProperty = null;
		}

		#endregion

		#region Properties

		public static bool IsFlexWindows
		{
			get
			{
				// A missing property or a null value yields false.
				return (bool?)isMultiWindowLayoutProperty?.GetValue(UIHelper.Instance) ?? false;
			}
		}

		public static ObservableCollection<SmartToolbarButtonBase> LeftToolbar
		{
			get
			{
				var window = UIHelper.Instance.CurrentSmartTerminalWindow;

				return leftToolbarProperty?.GetValue(window) as ObservableCollection<SmartToolbarButtonBase>;
			}
		}

		public static bool IsSidePanelVisible
		{
			get
			{
				var view = UIHelper.Instance.CurrentSmartpointUserControl;
				var model = sidePanelViewModelProperty?.GetValue(view);
				// The handle is cached from the first non-null model's type. While the model is
				// null it stays null and the lookup is retried on the next call.
				if (isSidePanelVisibleProperty == null)
				{
					isSidePanelVisibleProperty = model?.GetType().GetProperty("IsSidePanelVisible",
						System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
				}
				// A missing property or value counts as Collapsed, so the result is false.
				return ((Visibility?)isSidePanelVisibleProperty?.GetValue(model) ?? Visibility.Collapsed) == Visibility.Visible;
			}
		}

		public static string SidePanelHeader
		{
			get
			{
				var view = UIHelper.Instance.CurrentSmartpointUserControl;
				var model = sidePanelViewModelProperty?.GetValue(view);
				if (sidePanelHeaderProperty == null)
				{
					sidePanelHeaderProperty = model?.GetType().GetProperty("SidePanelHeader",
						System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
				}
				// A missing header yields an empty string, so the caller's IndexOf check returns
				// -1 and the header does not match.
				return (string)(sidePanelHeaderProperty?.GetValue(model) ?? string.Empty);
			}
		}

		#endregion
    }
}
