/*
 * Builds command strings from configured UI elements and runs them. SplitUiEleByBr cuts the
 * element list into groups at "br" markers. The click handler walks each group and joins the text
 * from text blocks, text boxes, combo boxes and date pickers into one string. It fills in
 * variables through config.InsertVariableFunct and passes the string to Helper.RunCommand.
 * "ForEach" entries delegate each item to RunCommandsEasyMode, and a "RunCommand" check returning
 * true halts everything and sets config.CancelProcesing.
 */
using Newtonsoft.Json;
using SmartButtons.Classes;
using SmartButtons.Controls;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using SmartButtonsCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.EasyMode
{
	internal static class EasyModeHelper
	{
		/// <summary>
		/// Groups elements between "br" markers, dropping the markers; for example [A, br, B, C]
		/// gives [[A], [B, C]]. Leading, trailing or repeated markers create no empty groups, and
		/// empty input returns an empty list.
		/// </summary>
		internal static List<List<ConfigContainer>> SplitUiEleByBr(List<ConfigContainer> allUiEle)
		{
			List<List<ConfigContainer>> output = new List<List<ConfigContainer>>();
			List<ConfigContainer> tmp = new List<ConfigContainer>();
			
			for (int i = 0; i < allUiEle.Count; i++)
			{
				if (allUiEle[i].Type != "br")
				{
					tmp.Add(allUiEle[i]);
				}
				// The last-index test comes first, so allUiEle[i + 1] is never read past the end.
				if (i == allUiEle.Count - 1 || allUiEle[i + 1].Type == "br")
				{
					if (tmp.Any())
					{
						output.Add(new List<ConfigContainer>(tmp));
						tmp.Clear();
					}
					if (i == allUiEle.Count - 1)
					{
						break;
					}
				}
			}
			return output;
		}

		/// <summary>
		/// Returns the result of whichever command ran last, because each run overwrites result.
		/// Null input returns an empty collection without touching the window.
		/// </summary>
		internal static ReadOnlyCollection<string> buttonZatwierdzEasyMode_Click(List<List<ConfigContainer>> configsGroup, ISmartDialogWindow spWindow, ButtonConfig config)
		{
			
			ReadOnlyCollection<string> result = new ReadOnlyCollection<string>(new string[] { });

			if (configsGroup == null)
			{
				return result;
			}

			// stop persists across groups: once set, remaining elements and groups are skipped and
			// the current group's joined command is not run.
			bool stop = false;
			foreach (List<ConfigContainer> configs in configsGroup)
			{
				if (stop)
					break;

				string tmpCommand = "";
				foreach (ConfigContainer controls in configs)
				{
					if (stop)
						break;
					if (controls == null)
						continue;
					switch (controls.Type)
					{
						case "TextBlock":
							tmpCommand += (controls.UIControl as MyTextBlock)?.Content;
							break;
						case "RunCommand":
							if (controls.UIControl is Func<bool> func)
							{
								stop = func();
								if (stop)
								{
									config.CancelProcesing = true;
								}
							}
							break;
						case "TextBox":
							tmpCommand += (controls.UIControl as ValidatedTextBox)?.Text;
							break;
						case "ComboBox":
							tmpCommand += (controls.UIControl as ComboBoxWithComment)?.GetValue();
							break;
						case "DatePicker":
							// Formats with the control's own format string under en-US; an unset
							// date appends nothing.
							tmpCommand += (controls.UIControl as DatePickerCollection)?.DatePickerControl.SelectedDate?.ToString(((DatePickerCollection)controls.UIControl).ToStringFormat, new CultureInfo("en-US"));
							break;
						case "ForEach":
							// Each item runs as its own command immediately, before the group's
							// joined command.
							foreach (UIControlsCollection item in controls.UIControlList)
							{
								result = RunCommandsEasyMode(item, config);
							}
							break;
						case "RunOtherButton":
							(controls.UIControl as Action)?.Invoke();
							break;
						case "ShowMessage":
							(controls.UIControl as Action)?.Invoke();
							break;
						case "RunExe":
							(controls.UIControl as Action)?.Invoke();
							break;
					}
				}
				if (!stop && !string.IsNullOrWhiteSpace(tmpCommand))
				{
					tmpCommand = config.InsertVariableFunct(tmpCommand, false, true);
					result = Helper.RunCommand(tmpCommand);
				}
			}

			// Runs even after a stop; the window closes only if a CheckBox named
			// CloseAfterExecuteCheckBox exists and is checked.
			if (spWindow != null)
			{
				var checkbox = Helper.GetLogicalChildCollection<CheckBox>(spWindow).FirstOrDefault(a => a.Name == "CloseAfterExecuteCheckBox");
				if (checkbox != null)
				{
					if (checkbox.IsChecked.HasValue)
					{
						if (checkbox.IsChecked.Value)
						{
							spWindow.Close();
						}
					}
				}
			}
			UIHelper.Instance.GoToLastSOM(UIHelper.Instance.CurrentTEControl);
			return result;
		}

		/// <summary>
		/// Builds a command from one item. A null item sends an empty string to Helper.RunCommand
		/// without variable substitution.
		/// </summary>
		internal static ReadOnlyCollection<string> RunCommandsEasyMode(UIControlsCollection allItems, ButtonConfig config)
		{
			string comand = "";

			if (allItems != null)
			{
				switch (allItems.Type)
				{
					case "TextBlock":
						comand += (allItems.UIControl as MyTextBlock)?.Content;
						break;
					case "TextBox":
						comand += (allItems.UIControl as ValidatedTextBox)?.Text;
						break;
					case "ComboBox":
						comand += (allItems.UIControl as ComboBoxWithComment)?.SelectedValue;
						break;
					case "DatePicker":
						comand += (allItems.UIControl as DatePickerCollection)?.DatePickerControl.SelectedDate?.ToString(((DatePickerCollection)allItems.UIControl).ToStringFormat, new CultureInfo("en-US"));
						break;
				}
				comand = config.InsertVariableFunct(comand, false, true);
			}
			return Helper.RunCommand(comand);
		}
	}
}
