/*
 * Edits the settings of one combo box (variable name, width, tooltip, validation message, display
 * and return keys, flags and a list of items) and turns them into a <ComboBox> XML fragment with
 * one <ComboBoxItem> per row. CbItem is a bindable row of the item grid, and ComboBoxUC either
 * binds to itself as a standalone dialog or works against a GuiDesignerModel through its base
 * class. LoadData fills the properties and rows from stored XML, and GenerateXml reads the same
 * state back out. The add and delete commands hand the default mark to a row when the list was
 * empty or when the default row is removed. In the standalone dialog Enter inserts the XML through
 * SpeedListEditor.UpdateTextAction and closes the window, while Escape only closes it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using System;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// One editable row of the item list: ItemNumber orders new rows, StringItem becomes the item
    /// text, ItemComment becomes its Comment attribute, and IsDefaultSelected marks the row whose
    /// 1-based position GenerateXml writes as SelectedItemIndex.
    /// </summary>
    public class CbItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _itemNumber;
        public int ItemNumber
        {
            get => _itemNumber;
            set
            {
                _itemNumber = value;
                OnPropertyChanged("ItemNumber");
            }
        }

        private string _stringItem;
        public string StringItem
        {
            get => _stringItem;
            set
            {
                _stringItem = value;
                OnPropertyChanged("StringItem");
            }
        }

        private string _itemComment;
        public string ItemComment
        {
            get => _itemComment;
            set
            {
                _itemComment = value;
                OnPropertyChanged("ItemComment");
            }
        }

        private bool _isDefaultSelected;
        public bool IsDefaultSelected
        {
            get => _isDefaultSelected;
            set
            {
                _isDefaultSelected = value;
                OnPropertyChanged("IsDefaultSelected");
            }
        }
    }

    /// <summary>
    /// Interaction logic for ComboBoxUC.xaml
    /// </summary>
    public partial class ComboBoxUC : DesignerPropertiesControlBase
    {
        /// <summary>
        /// Host window, set in uc_Loaded only when there is no designer model; CloseButton_Click
        /// closes it and the key handler is attached to it.
        /// </summary>
        private Window _w;

        /// <summary>
        /// Rows bound to the item grid; the add and delete commands, LoadData and GenerateXml all
        /// work on this collection.
        /// </summary>
        ObservableCollection<CbItem> _comboBoxItemsOc = new ObservableCollection<CbItem>();

        /// <summary>
        /// Created on first use and cached in _onDeleteCbItemCommand; the command parameter must be
        /// the CbItem row to remove.
        /// </summary>
        public ICommand OnDeleteCbItemCommand => _onDeleteCbItemCommand ??
                                                 (_onDeleteCbItemCommand = new RelayCommand(DeleteCbItem));

        public ICommand OnAddCbItemCommand => _onAddCbItemCommand ?? (_onAddCbItemCommand = new RelayCommand(AddCbItem));

        public string ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                OnPropertyChanged("ItemsSource");
            }
        }

        public bool ReturnValueAsComment
        {
            get => _returnValueAsComment;
            set
            {
                _returnValueAsComment = value;
                OnPropertyChanged("ReturnValueAsComment");
            }
        }

        /// <summary>
        /// Choices offered for both the display and the return key selectors.
        /// </summary>
        public List<string> DisplayReturnItemSource => Helper.ValueKeyList;

        /// <summary>
        /// Changing either key re-evaluates the "return value as comment" checkbox: it is shown
        /// only while the display and return keys differ, matching GenerateXml, which leaves out
        /// ReturnAsComment when they are equal.
        /// </summary>
        public string ReturnValue
        {
            get => _returnValue;
            set
            {
                _returnValue = value;

                if (DisplayValue.Equals(ReturnValue))
                {
                    ReturnValueAsCommentCheckboxVisibility = Visibility.Collapsed;
                }
                else
                {
                    ReturnValueAsCommentCheckboxVisibility = Visibility.Visible;
                }
                OnPropertyChanged("ReturnValue");

            }
        }

        public string DisplayValue
        {
            get => _displayValue;
            set
            {
                _displayValue = value;

                if (DisplayValue.Equals(ReturnValue))
                {
                    ReturnValueAsCommentCheckboxVisibility = Visibility.Collapsed;
                }
                else
                {
                    ReturnValueAsCommentCheckboxVisibility = Visibility.Visible;
                }

                OnPropertyChanged("DisplayValue");
            }
        }

        public string VarName
        {
            get => _variableName;
            set
            {
                // Helper.VariableNameExists gets the old name, the new name and the designer
                // model; when it reports a clash the assignment is ignored, _variableName keeps
                // its previous value and no change notification is raised.
                var variableNameAlreadyExists = Helper.VariableNameExists(_variableName, value, DesignerModel);
                if (variableNameAlreadyExists) return;

                _variableName = value;
                OnPropertyChanged("VarName");
            }
        }

        public string ErrorText
        {
            get => _errorText;
            set
            {
                _errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                OnPropertyChanged("IsEditable");
            }
        }

        public bool OnlyValuesInList
        {
            get => _onlyValuesInList;
            set
            {
                _onlyValuesInList = value;
                OnPropertyChanged("OnlyValuesInList");
            }
        }

        public bool IsFirstItemSelectionBlocked
        {
            get => _isFirstItemSelectionBlocked;
            set
            {
                _isFirstItemSelectionBlocked = value;
                OnPropertyChanged("IsFirstItemSelectionBlocked");
            }
        }

        public Visibility ReturnValueAsCommentCheckboxVisibility
        {
            get => _returnValueAsCommentCheckboxVisibility;
            set
            {
                _returnValueAsCommentCheckboxVisibility = value;
                OnPropertyChanged("ReturnValueAsCommentCheckboxVisibility");
            }
        }


        public ObservableCollection<CbItem> ComboBoxItemsOc
        {
            get => _comboBoxItemsOc;
            set
            {
                _comboBoxItemsOc = value;
                OnPropertyChanged("ComboBoxItemsOc");
            }
        }

        /// <summary>
        /// The display and return keys both start as "ValueKey", so the comment checkbox starts
        /// collapsed to match.
        /// </summary>
        private string _displayValue = "ValueKey";
        private string _returnValue = "ValueKey";
        private string _variableName;
        private string _itemsSource;
        private bool _returnValueAsComment;
        private bool _onlyValuesInList;
        private bool _isEditable;
        private bool _isFirstItemSelectionBlocked;
        private string _errorText;
        private Visibility _returnValueAsCommentCheckboxVisibility = Visibility.Collapsed;
        private ICommand _onAddCbItemCommand;
        private ICommand _onDeleteCbItemCommand;

        /// <summary>
        /// Standalone dialog: the control is its own binding source, and without a designer model
        /// uc_Loaded later wires keyboard handling to the window.
        /// </summary>
        public ComboBoxUC()
        {
            DataContext = this;
            InitializeComponent();
            Loaded += uc_Loaded;
        }

        /// <summary>
        /// Designer path: the base class receives the model, and uc_Loaded hides the dialog-only
        /// question and footer parts.
        /// </summary>
        public ComboBoxUC(GuiDesignerModel guiDesignerModel) : base(guiDesignerModel)
        {
            InitializeComponent();
            Loaded += uc_Loaded;
        }


        private void AddCbItem(object obj)
        {
            // The new number is one above the highest existing ItemNumber rather than the row
            // count, so numbers stay unique after deletions; for example, rows numbered 0, 1 and 3
            // give 4, and an empty list gives 0.
            var existingIndexes = ComboBoxItemsOc.Select(a => a.ItemNumber).ToList();

            var indexToUse = existingIndexes.Any() ? existingIndexes.Max() + 1 : 0;

            // The initializer reads Count before Add runs, so only a row added to an empty list
            // becomes the default.
            ComboBoxItemsOc.Add(new CbItem
            {
                ItemNumber = indexToUse,
                IsDefaultSelected = ComboBoxItemsOc.Count < 1
            });
        }


        private void DeleteCbItem(object obj)
        {
            // The command parameter is cast directly; anything that is not a CbItem throws here.
            var item = (CbItem)obj;
            var selected = item.IsDefaultSelected;

            var originalCount = ComboBoxItemsOc.Count;
            ComboBoxItemsOc.Remove(item);

            // When the removed row was the default and at least one row remains, the first
            // remaining row takes over the default mark; for example, deleting the default from
            // three rows marks the new first row.
            if (selected && originalCount > 1)
            {
                ComboBoxItemsOc[0].IsDefaultSelected = true;
            }
        }

        private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            // Writes the generated fragment into the editor through
            // SpeedListEditor.UpdateTextAction before closing the dialog window.
            var data = GenerateXml();
            SpeedListEditor.UpdateTextAction(data);

            CloseButton_Click();
        }


        /// <summary>
        /// Returns a leading space plus name="value" with the trimmed value XML-escaped, or an
        /// empty string when the value is null or blank, so empty settings add no attribute; for
        /// example, ("Width", " 120 ") gives Width="120".
        /// </summary>
        private string AddAttribute(string attribute, string txt)
        {
            var trimmed = txt?.Trim();

            return !string.IsNullOrEmpty(trimmed) ? $" {attribute}=\"{System.Security.SecurityElement.Escape(trimmed)}\"" : "";
        }

        /// <summary>
        /// Leaves out an attribute whose value is the default, which is "false" in any case
        /// normally and "true" when revers is set; any other non-blank text is written trimmed. A
        /// bool true becomes "True", which is not "false", so IsEditable="True" appears. The Return
        /// and Display keys pass through the same test and are written unless blank or "false".
        /// </summary>
        private string AddTrueFalseAttribute(string attribute, string txt, bool revers = false)
        {
            if (string.IsNullOrEmpty(txt)) return "";

            var trimmed = txt.Trim();
            return revers
                ? (string.IsNullOrEmpty(trimmed) || trimmed.ToLower() == "true" ? "" : $" {attribute}=\"{trimmed}\"")
                : (string.IsNullOrEmpty(trimmed) || trimmed.ToLower() == "false" ? "" : $" {attribute}=\"{trimmed}\"");
        }

        private void CloseButton_Click()
        {
            _w.Close();
        }

        /// <summary>
        /// Both keys are checked independently: Escape only closes, and Return builds and inserts
        /// the XML just like the submit button.
        /// </summary>
        private void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                CloseButton_Click();

            if (e.Key == Key.Return)
                InsertCode_ButtonClisk(null, null);
        }

        public override void LoadData()
        {
            // Without stored XML there is nothing to load, and uc_Loaded then takes the width from
            // the designer element.
            if (DesignerXmlConfig == null)
                return;

            // Reads the stored XML into a ComboBoxWithComment; any other control type leaves the
            // dialog at its defaults.
            var loadedControl = ReadXmlUIElements.ReadComboBoxXml(DesignerXmlConfig, -1, null, true);
            if (!(loadedControl.UIControl is ComboBoxWithComment baseControl))
            {
                return;
            }

            // A NaN width, meaning none was stored, falls back to 100.
            width.Value = !double.IsNaN(baseControl.Width) ? (double?)baseControl.Width : 100;

            VarName = loadedControl.Name;

            if (baseControl.ToolTip != null) tooltip.Text = baseControl.ToolTip.ToString();
            IsEditable = baseControl.IsEditable;
            ErrorText = baseControl.ErrorText;
            IsFirstItemSelectionBlocked = baseControl.IsFirstItemSelectionBlocked;

            // A missing or non-numeric SelectedIndex leaves selected at 0, and since rows are
            // numbered from 1 below, no row is then marked default.
            int.TryParse(loadedControl.CustomAttributes["SelectedIndex"], out var selected);

            DisplayValue = baseControl.DisplayValue;


            ReturnValue = baseControl.ReturnValue;
           
            ItemsSource = loadedControl.CustomAttributes["ElementsList"];

            bool.TryParse(loadedControl.CustomAttributes["ReturnValueAsComment"], out var returnAsComment);
            ReturnValueAsComment = returnAsComment;

            // OnlyValuesInList is kept only for editable combo boxes.
            OnlyValuesInList = baseControl.IsEditable && baseControl.OnlyValuesInList;

            var i = 0;

            // Only entries flagged IsCbItem become rows. They are renumbered 1, 2, 3 in order, and
            // the row whose number equals selected becomes the default, so SelectedIndex 2 marks
            // the second row.
            var data = baseControl.ItemsSource.Cast<ComboBoxElements>().Where(a => a.IsCbItem);

            foreach (var item in data)
            {
                i++;
                ComboBoxItemsOc.Add(new CbItem
                {
                    ItemComment = item.ItemCommentTextBlock,
                    ItemNumber = i,
                    StringItem = item.ItemTextBlock,
                    IsDefaultSelected = (i == selected)
                });
            }
            SetTabIndexProperty();
        }

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            BehaviorControl.DesignerModel = DesignerModel;

            // Detaches itself so the setup below runs only once, even if the control is loaded
            // again.
            Loaded -= uc_Loaded;

            // FindResource throws when PrimaryButtonStyle is not found; the exception is swallowed
            // and the button keeps its default style.
            try
            {
                var st = (Style)FindResource("PrimaryButtonStyle");
                SubmitButton.Style = st;
            }
            catch (Exception)
            {
                // ignored
            }

            // Without a designer model the control is a dialog: focus goes to the name box, and
            // the host window's KeyDown drives Escape and Enter.
            if (DesignerModel == null)
            {
                Keyboard.Focus(varname);
                _w = System.Windows.Window.GetWindow(this);

                if (_w != null)
                    _w.KeyDown += ComboBoxUC_KeyDown;
            }
            else
            {
                if (DesignerXmlConfig == null)
                {
                    width.Value = DesignerModel.UiElement.Width;
                }

                QuestionToUserTextBox.Visibility = Visibility.Hidden;
                QuestionToUserLabel.Visibility = Visibility.Hidden;
                FooterPanel.Visibility = Visibility.Hidden;
            }

            // An empty list gets one default row numbered 0, except in the designer when an
            // ElementsList source is set, where the list stays empty.
            if (ComboBoxItemsOc.Count < 1)
            {
                if (DesignerModel == null || Helper.IsNullOrEmpty(ItemsSource))
                {
                    CbItem item = new CbItem() { IsDefaultSelected = true, ItemNumber = 0 };
                    ComboBoxItemsOc.Add(item);
                }

            }
        }

        public override void UpdateDesignerControl()
        {
            // Only the width is pushed to the designer element.
            var dp = new Dictionary<string, object>
            {
                {"Width", width.Value}
            };

            UpdateDesigner(dp);
        }

        /// <summary>
        /// Designer resizes flow back into the width field; position changes are ignored.
        /// </summary>
        public override void UpdatePositionAndSize(Rect rect, bool sizeChanged)
        {
            if (sizeChanged)
            {
                width.Value = rect.Width;
            }
        }

        public override string GenerateXml()
        {
            // Holds the 1-based position of the first default row and stays 1 when no row is
            // default; for example, rows A, B (default) and C give 2.
            int selectedItemIndex = 1;

            if (ComboBoxItemsOc.Any(a => a.IsDefaultSelected))
            {
                foreach (var item in ComboBoxItemsOc)
                {
                    if (item.IsDefaultSelected) break;
                    selectedItemIndex++;
                }
            }

            var comboBoxItems = "";
            foreach (var itr in ComboBoxItemsOc)
            {
                // Each row becomes one <ComboBoxItem> line, with a Comment attribute only when the
                // comment is non-blank.
                comboBoxItems += $"<ComboBoxItem{AddAttribute("Comment", itr.ItemComment)}>{itr.StringItem}</ComboBoxItem>\r\n";
            }

            // Width uses the invariant culture, so decimals are written with a dot.
            // ReturnAsComment is written only when the display and return keys differ and the flag
            // is true, and TabIndex only when the base class shows tab-index fields.
            return $"<ComboBox{AddAttribute("VarName", VarName)}" +
                         $"{AddAttribute("Question", QuestionToUserTextBox.Text)}" +
                         $"{AddAttribute("Width", width.Value.HasValue ? width.Value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty)}" +
                         $"{AddAttribute("ToolTip", tooltip.Text)}" +
                         $"{AddAttribute("ValidationErrorMessage", _errorText)}" +
                         $"{AddAttribute("ElementsList", _itemsSource)}" +
                         $"{AddTrueFalseAttribute("IsEditable", _isEditable.ToString())}" +
                         
                         $"{AddTrueFalseAttribute("Return", _returnValue)}" +
                         $"{AddTrueFalseAttribute("Display", _displayValue)}" +
                         $"{AddTrueFalseAttribute("ReturnAsComment", !DisplayValue.Equals(ReturnValue) ? _returnValueAsComment.ToString() : string.Empty)}" +
                         $"{AddTrueFalseAttribute("OnlyValuesInList", _onlyValuesInList.ToString())}" +
                         $"{AddTrueFalseAttribute("IsFirstItemSelectionBlocked", _isFirstItemSelectionBlocked.ToString())}" +
                         $"{AddAttribute("SelectedItemIndex", selectedItemIndex.ToString())}" +
                         $"{(ShowTabIndexFields ? AddAttribute("TabIndex", ControlTabIndex.ToString()) : string.Empty)}" +
                         $">\r\n{comboBoxItems}</ComboBox>";
        }

        /// <summary>
        /// Exposes VarName to the base class.
        /// </summary>
        public override string VariableName => VarName;
    }
}
