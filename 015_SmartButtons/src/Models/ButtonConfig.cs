/*
 * Holds one button's settings and its state while it runs: name, description, quick command and
 * flags, plus the XML child elements that form its configuration. Setting ConfigElements rebuilds
 * a ButtonConf root from the current property values, so those properties must be assigned before
 * the elements. Clear resets the run state (dialog grid, variable values, insertion function,
 * cancel flag) and leaves the configuration in place. BuildDialogGrid lays out a two-column grid
 * with one row per question, and GetWindowId builds dialog window ids from a fixed prefix and the
 * button name.
 */
using SmartButtons.Classes;
using SmartButtons.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace SmartButtons.Models
{
    /// <summary>Puts the button's variable values into a text (see Helper.InsertVariableToString).</summary>
    public delegate string InsertVariableDelegate(string input, bool decrypt = true, bool changeToUpper = false, bool canUseOnlyPrecalculateVariables = true);

    public class ButtonConfig : IQuickMenu
    {
        public string StandardWindowIdPrefix => "SbQw";//used as the FIRST 4 chars in the DialogWindow window Id
         
        public bool EasyMode { get; set; }//will always autosubmit the Form
        public bool TerminalInteraction { get; set; }// button will open also editor window if set to true
        public bool CancelProcesing { get; set; }

        public string ButtonName { get; set; }
        public string Description { get; set; }

        public string QuickCommand { get; set; }
        public XElement Xml { get; set; }// groups xml elements (for group)
        public List<XElement> ConfigElements
        {
            // The getter returns the child elements of Xml as a new list, and an empty list when
            // Xml is null; the attributes the setter writes are not part of it.
            get => Xml == null ? new List<XElement>() : Xml.Elements().ToList();
            set
            {
                // The setter replaces Xml with a fresh root whose attributes come from the
                // properties at this moment. EasyMode, TerminalInteraction and Hide are written
                // only when true, so a false value leaves no attribute, and later property changes
                // do not reach Xml.
                var rootElement = new XElement("ButtonConf");
                rootElement.Add(new XAttribute("ButtonName", ButtonName ?? string.Empty));
                rootElement.Add(new XAttribute("Description", Description ?? string.Empty));
                if (EasyMode) rootElement.Add(new XAttribute("EasyMode", EasyMode));
                rootElement.Add(new XAttribute("QuickCommand", QuickCommand ?? string.Empty));
                if (TerminalInteraction) rootElement.Add(new XAttribute("TerminalInteraction", TerminalInteraction));
                if (Hide) rootElement.Add(new XAttribute("Hide", Hide));
                value.ForEach(a => rootElement.Add(a));
                Xml = rootElement;
            }
        }

        public bool IsEnabled { get; set; } // Refers to individual buttons se frm

        public bool Hide { get; set; }
		
		public Dictionary<string,string> VariableVsdValue { get; set; }

        public InsertVariableDelegate InsertVariableFunct { get; internal set; }

        public Grid DialogGrid { get; set; }

        public bool IsForEachBody { get; set; }
        
        public bool BreakForEach { get; set; }

        public string ParrentType { get; internal set; }

        public ButtonConfig()
        {
            VariableVsdValue = new Dictionary<string, string>();
        }

        public void Clear()
        {
            DialogGrid = null;
            // A new dictionary is assigned rather than the old one cleared, so any holder of the
            // previous instance keeps its entries.
            VariableVsdValue = new Dictionary<string, string>();
            InsertVariableFunct = null;
            CancelProcesing = false;
        }

        public void BuildDialogGrid(ConfigContainer configContainer)
        {
            // A NaN width lets the grid size to its content; the first column sizes itself to the
            // labels and the second takes the remaining space.
            DialogGrid = new Grid()
            {
                Width = double.NaN,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };

            var labelColumn = new ColumnDefinition()
            {
                Width = System.Windows.GridLength.Auto,
            };

            var fieldColumn = new ColumnDefinition();
            DialogGrid.ColumnDefinitions.Add(labelColumn);
            DialogGrid.ColumnDefinitions.Add(fieldColumn);

            // Each question gets one row, so an empty QuestionsBlock gives no rows; only a null
            // block falls back to a single row.
            if (configContainer.QuestionsBlock != null)
            {
                for (int i = 0; i < configContainer.QuestionsBlock.Count; i++)
                {
                    var row = new RowDefinition();
                    DialogGrid.RowDefinitions.Add(row);
                }
            }
            else
            {
                var grid = new RowDefinition();
                DialogGrid.RowDefinitions.Add(grid);
            }
        }

        internal string GetWindowId(string windowId)
        {
            // Example: ButtonName "My Button!" with windowId "W1" gives "SbQwMyButtonW1";
            // characters that are neither letters nor digits are dropped, and an empty part adds
            // nothing.
            return StandardWindowIdPrefix + (ButtonName.IsNullOrEmpty() ? string.Empty : new string(ButtonName.Where(char.IsLetterOrDigit).ToArray())) + (string.IsNullOrEmpty(windowId) ? string.Empty : windowId);
        }
    }
}
