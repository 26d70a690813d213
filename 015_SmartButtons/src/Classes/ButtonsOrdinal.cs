/*
 * Loads, applies and saves the order and visibility of the buttons. The constructor reads the file
 * into Kolejnosc. SortListButtonConfigs reorders a list of ButtonConfig by the saved positions of
 * one button type, read through the shared ButtonsVm.OrdinalConfig.
 * UpdateAndSaveKolejnoscCollection rebuilds Kolejnosc from the shown buttons plus
 * HiddenButtonsList and writes it back to the path given to the constructor. An empty path or a
 * missing file leaves Kolejnosc empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SmartButtons.Models;
using SmartButtons.ViewModels;

namespace SmartButtons.Classes
{
    /// <summary>
    /// One button's place in the popup: its name, type ("personal"/"office"), position and whether it is shown.
    /// </summary>
    public class OrdinalData
    {
        public string ButtonName { get; set; }
        public string ButtonType { get; set; }
        public int Ordinal { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// The order and visibility of the buttons, kept in OrdinalConfig.xml
    /// (&lt;Ordinals&gt;&lt;Button ButtonName="" ButtonType="" Ordinal="" IsEnabled=""/&gt;...).
    /// </summary>
    public class ButtonsOrdinal
    {
        private readonly string _filePath;

        public ButtonsOrdinal(string filePath)
        {
            _filePath = filePath;
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                // A missing Ordinal reads as 0, which sorts ahead of any numbered button; a
                // missing IsEnabled reads as true. A file without a root element gives an empty
                // list.
                Kolejnosc = XDocument.Load(filePath).Root?.Elements("Button").Select(e => new OrdinalData
                {
                    ButtonName = e.AttributeValueIc("ButtonName"),
                    ButtonType = e.AttributeValueIc("ButtonType"),
                    Ordinal = e.AttributeToInteger("Ordinal"),
                    IsEnabled = e.AttributeToBool("IsEnabled", true)
                }).ToList() ?? new List<OrdinalData>();
            }
        }

        public List<OrdinalData> Kolejnosc { get; } = new List<OrdinalData>();

        public List<HiddenButtonsClass> HiddenButtonsList { get; } = new List<HiddenButtonsClass>();

        /// <summary>Sorts the configs by their saved position; buttons with none keep their order after the others.</summary>
        internal static void SortListButtonConfigs(List<ButtonConfig> configs, string buttonType)
        {
            // With no loaded configuration the list is empty, so every button gets int.MaxValue
            // and the original order is kept.
            var ordinals = ButtonsVm.OrdinalConfig?.Kolejnosc.Where(a => a.ButtonType == buttonType).ToList() ?? new List<OrdinalData>();
            // If a name appears twice, its first entry counts. Example: configs [A, B, C] with
            // saved C=1 and A=2 become [C, A, B]; B has no entry, so it sorts last, and ties keep
            // their index order.
            var sorted = configs.Select((config, index) => new { config, index, ordinal = ordinals.FirstOrDefault(o => o.ButtonName == config.ButtonName)?.Ordinal ?? int.MaxValue })
                .OrderBy(a => a.ordinal).ThenBy(a => a.index).Select(a => a.config).ToList();
            // The caller's list is changed in place rather than replaced.
            configs.Clear();
            configs.AddRange(sorted);
        }

        /// <summary>
        /// Saves the current order of the buttons (the given lists, or the popup's collections) with the
        /// hidden ones at the places they were hidden.
        /// </summary>
        internal static void UpdateAndSaveKolejnoscCollection(List<MagicButton> personalButtons = null, List<MagicButton> officeButtons = null)
        {
            ButtonsOrdinal config = ButtonsVm.OrdinalConfig;
            if (config == null)
            {
                return;
            }

            // Personal entries are written first and office entries second, and each type is
            // numbered from 1 on its own.
            config.Kolejnosc.Clear();
            // Add inserts the hidden buttons into whichever list it is given, including a list the
            // caller passed in.
            config.Add(personalButtons ?? WindowsContext.PersonalButtonsCollection?.ToList(), ButtonType.personal);
            config.Add(officeButtons ?? WindowsContext.OfficeButtonsCollection?.ToList(), ButtonType.office);
            try
            {
                // Each entry becomes one Button element; a null name is written as an empty
                // attribute. A failed write is only logged, and the in-memory Kolejnosc keeps its
                // new contents.
                new XDocument(new XElement("Ordinals", config.Kolejnosc.Select(o => new XElement("Button",
                    new XAttribute("ButtonName", o.ButtonName ?? string.Empty), new XAttribute("ButtonType", o.ButtonType),
                    new XAttribute("Ordinal", o.Ordinal), new XAttribute("IsEnabled", o.IsEnabled))))).Save(config._filePath);
            }
            catch (Exception e)
            {
                Logger.Write($"Saving buttons order failed: {e.Message}");
            }
        }

        private void Add(List<MagicButton> shown, ButtonType buttonType)
        {
            var buttons = shown ?? new List<MagicButton>();
            // Inserting in ascending position order lets each index refer to the final list;
            // Math.Min puts a position past the end at the end. Example: shown [A, B], hidden X at
            // 1 and Y at 5 give [A, X, B, Y].
            foreach (HiddenButtonsClass hidden in HiddenButtonsList.Where(a => a.buttonType == buttonType).OrderBy(a => a.position))
            {
                buttons.Insert(Math.Min(hidden.position, buttons.Count), hidden.magicButton);
            }

            for (int i = 0; i < buttons.Count; i++)
            {
                // Ordinal is the 1-based place in the merged list, so hidden buttons keep their
                // slots and IsEnabled records whether each one is shown.
                Kolejnosc.Add(new OrdinalData
                {
                    ButtonName = buttons[i].ButtonConfig?.ButtonName,
                    ButtonType = buttonType.ToString(),
                    Ordinal = i + 1,
                    IsEnabled = buttons[i].IsButtonEnabled
                });
            }
        }
    }
}
