using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Runtime.CompilerServices;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for RunCommandUC.xaml
    /// </summary>
    public partial class RunCommandUC : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// refers to the window hosting this control.
        /// </summary>
        private Window _w;

        /// <summary>
        /// refers to a task which requires run specific tabs..
        /// </summary>
        private bool _specificTabNumbersChecked;

        /// <summary>
        /// refers to a task which requires run in a new tab..
        /// </summary>
        private bool _newTabChecked;

        /// <summary>
        /// refers to a task which requires to select a task visibilty..
        /// </summary>
        private Visibility _specificTabNumbersVisibility = Visibility.Collapsed;
        private bool _inNewTabCheckboxEnabled = true;
        private bool _inSpecificTabCheckboxEnabled = true;

        /// <summary>
        /// refers to a task which requires to update first tab number.
        /// </summary>
        private int _selectedFirstTabNumber = 1;
        /// <summary>
        /// refers to a task which requires to update second tab number.
        /// </summary>
        private int _selectedSecondTabNumber = 1;
        /// <summary>
        /// Read once per instance. It decides whether labels say "Window" or "Tab", how many first
        /// numbers are offered, and whether the top/bottom selector is shown.
        /// </summary>
        private readonly bool _flexWindows = Classes.Helper.IsSmartPointFlexStyle();
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// refers to a task of user control which represents the GUI elements(RunCommandUC) and handles events.
        /// </summary>
        public RunCommandUC()
        {
            // DataContext is the control itself, set before InitializeComponent, so the XAML
            // bindings for labels, number lists and checkbox states resolve to this class's
            // properties.
            DataContext = this;
            InitializeComponent();
        }
        private string WindowTabName
        {
            get
            {
                if (_flexWindows) return "Window";
                return "Tab";
            }
        }

        /// <summary>
        /// display checkbox label(InNewTab label)
        /// </summary>
        public string InNewTabLabel
        {
            get
            {
                return "Run in new " + WindowTabName;
            }
        }
        /// <summary>
        /// display checkbox label(InSpesificTab label)
        /// </summary>
        public string InSpecificTabLabel
        {
            get
            {
                return "Run in specific " + WindowTabName;
            }
        }

        /// <summary>
        ///display label(Tab Number label)
        /// </summary>
        public string TabNumberLabel
        {
            get
            {
                return WindowTabName + " number: ";
            }
        }
        ///<summary>
        ///It contains fetching values and represents numbers.
        ///</summary>
        public int[] FirstTabNumbers
        {
            get
            {
                // Flex style offers 1..8 and the other style 1..9. For example, range 9 gives
                // {1,2,3,4,5,6,7,8,9}.
                var range = _flexWindows ? 8 : 9;
                return Enumerable.Range(1, range).ToArray();
            }
        }

        /// <summary>
        /// Key is the number written into the tag and Value is only display text. The combo box
        /// uses SelectedValuePath="Key", so SelectedSecondTabNumber receives 1 or 2.
        /// </summary>
        public KeyValuePair<int, string>[] SecondTabNumbers
        {
            get
            {
                return new[]
                {
                    new KeyValuePair<int, string>(1, "1 (Top)"),
                    new KeyValuePair<int, string>(2, "2 (Bottom)")
                };
            }
        }

        public Visibility SecondTabNumberVisibility
        {
            get
            {
                if (_flexWindows) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// refering to a task which requires and select the value and rettrun the value.
        /// </summary>
        public int SelectedFirstTabNumber
        {
            get { return _selectedFirstTabNumber; }
            set
            {
                _selectedFirstTabNumber = value;
                OnPropertyChanged("SelectedFirstTabNumber");
            }
        }
        /// <summary>
        /// refering to a task which requires and select the value and rettrun the value.
        /// </summary>
        public int SelectedSecondTabNumber
        {
            get { return _selectedSecondTabNumber; }
            set
            {
                _selectedSecondTabNumber = value;
                OnPropertyChanged("SelectedSecondTabNumber");
            }
        }
        /// <summary>
        /// refering to a task which requires and select the value and rettrun the value.
        /// </summary>
        public bool SpecificTabNumbersChecked
        {
            get { return _specificTabNumbersChecked; }
            set
            {
                _specificTabNumbersChecked = value;
                // Checking "specific" shows the number panel and disables "new". NewTabChecked
                // does the reverse, so only one of the two can be checked from the UI.
                SpecificTabNumbersVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                InNewTabCheckboxEnabled = !value;
                OnPropertyChanged("SpecificTabNumbersChecked");
            }
        }
        /// <summary>
        /// refering to a task which requires and select the value and rettrun the value.
        /// </summary>
        public bool NewTabChecked
        {
            get { return _newTabChecked; }
            set
            {
                _newTabChecked = value;
                // Mirror of SpecificTabNumbersChecked: while "new" is checked, "specific" cannot
                // be ticked.
                InSpecificTabCheckboxEnabled = !value;
                OnPropertyChanged("NewTabChecked");
            }
        }
        /// <summary>
        /// sets visibility of the tab numbers panel.
        /// </summary>
        public Visibility SpecificTabNumbersVisibility
        {
            get { return _specificTabNumbersVisibility; }
            set
            {
                _specificTabNumbersVisibility = value;
                OnPropertyChanged("SpecificTabNumbersVisibility");
            }
        }
        /// <summary>
        /// sets InNewTabCheckboxEnabled property of user control.
        /// </summary>
        public bool InNewTabCheckboxEnabled
        {
            get { return _inNewTabCheckboxEnabled; }
            set
            {
                _inNewTabCheckboxEnabled = value;
                OnPropertyChanged("InNewTabCheckboxEnabled");
            }
        }
        /// <summary>
        /// sets InSpecificTabCheckboxEnabled property of user control.
        /// </summary>
        public bool InSpecificTabCheckboxEnabled
        {
            get { return _inSpecificTabCheckboxEnabled; }
            set
            {
                _inSpecificTabCheckboxEnabled = value;
                OnPropertyChanged("InSpecificTabCheckboxEnabled");
            }
        }

        /// <summary>
        /// refering to a task when of run code icon is clicked sets values and calls speedlisteditor class of update text action.
        /// </summary>
        private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            // The background tag carries only the command text. Other options are ignored even if
            // set, because hiding their checkboxes does not clear them.
            if (backgroundRunCommand.IsChecked == true)
            {
                SpeedListEditor.UpdateTextAction(
                    $"<RunCommand BackgroundCommand=\"True\">{command.Text.Trim()}</RunCommand>");
                CloseButton_Click();
                return;
            }

            // OutputWindow value is the first number ("3") in flex style, or first-second
            // otherwise ("3-2" = number 3, bottom). When "specific" is unchecked it stays empty
            // and AddAttribute drops the attribute.
            var outputWindowAttr = string.Empty;
            if (_specificTabNumbersChecked)
            {
                outputWindowAttr = $"{SelectedFirstTabNumber}";
            }
            if (_specificTabNumbersChecked && !_flexWindows)
            {
                outputWindowAttr += $"-{SelectedSecondTabNumber}";
            }

            // Nullable bool ToString gives "True", "False" or "" for null. Only true flags are
            // written, except ClearScreen, which is reversed and appears only as
            // ClearScreen="False". The command is a Format argument, so braces in it are not
            // parsed. Example: <RunCommand ResponseAll="True" ClearScreen="False"
            // OutputWindow="3-1">cmd</RunCommand>.
            SpeedListEditor.UpdateTextAction(
                string.Format(
                    "<RunCommand" +
                    AddTrueFalseAttribute("ResponseAll", responseAll.IsChecked.ToString()) +
                    AddTrueFalseAttribute("ClearScreen", clearScrean.IsChecked.ToString(), true) +
                    AddTrueFalseAttribute("ShowInNewTab", inNewTab.IsChecked.ToString()) +
                    AddTrueFalseAttribute("StandardCommand", standardRunCommand.IsChecked.ToString()) +
                    AddAttribute("OutputWindow", outputWindowAttr) + ">{0}</RunCommand>",
                    command.Text.Trim())
                );

            CloseButton_Click();
        }
        /// <summary>
        /// refering to a task when of run code icon is clicked performs addattribute operation.
        /// </summary>
        /// <param name="attribute">attribute name.</param>
        /// <param name="txt">attribute value.</param>
        private string AddAttribute(string attribute, string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return "";
            }

            var addAttr = txt.Trim();

            return !string.IsNullOrEmpty(addAttr) ? " " + attribute + "=\"" + addAttr + "\"" : "";
        }
        /// <summary>
        /// refering to a task when of run code icon is clicked performs addTrueFalseAttribute operation.
        /// </summary>
        /// <param name="attribute">attribute name.</param>
        /// <param name="txt">attribute value.</param>
        /// <param name="revers">set true for reversed attribute value semantic.</param>
        private string AddTrueFalseAttribute(string attribute, string txt, bool revers = false)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return "";
            }

            var addAttr = txt.Trim();

            return revers
                ? (string.IsNullOrEmpty(addAttr) || addAttr.ToLower() == "true"
                    ? ""
                    : " " + attribute + "=\"" + addAttr + "\"")
                : (string.IsNullOrEmpty(addAttr) || addAttr.ToLower() == "false"
                    ? ""
                    : " " + attribute + "=\"" + addAttr + "\"");
        }
        /// <summary>
        ///  refering to a user control when closing window.
        /// </summary>
        private void CloseButton_Click()
        {
            _w.Close();
        }
        /// <summary>
        /// refering to a task of user control when user control is loaded.
        /// </summary>
        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(command);
            // The window exists only once loaded, not in the constructor. KeyDown is attached to
            // the whole window so Escape and Enter work wherever focus is.
            _w = Window.GetWindow(this);
            if (_w != null)
                _w.KeyDown += ComboBoxUC_KeyDown;
        }
        /// <summary>
        /// refering to a task of assigning commands to the keys.
        /// </summary>
        private void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes without inserting. Enter takes the same path as the Insert button,
            // which closes the window itself.
            if (e.Key == Key.Escape)
            {
                CloseButton_Click();
            }
            if (e.Key == Key.Return)
            {
                InsertCode_ButtonClisk(null, null);
            }
        }
        /// <summary>
        /// checkbox event to visible the backgorund checkbox in case of checkbox value changed : unchecked.
        /// </summary>
        private void standardRunCommand_Unchecked(object sender, RoutedEventArgs e)
        {
            // Standard and background exclude each other: each hides the other's checkbox while it
            // is checked.
            backgroundRunCommand.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// checkbox event to collapse the backgorund checkbox in case of checkbox value changed : checked.
        /// </summary>
        private void standardRunCommand_Checked(object sender, RoutedEventArgs e)
        {
            backgroundRunCommand.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// checkbox event to collapse different checkboxes in case of checkbox value changed : checked.
        /// </summary>
        private void backgroundRunCommand_Checked(object sender, RoutedEventArgs e)
        {
            // Hides every option the background tag does not use; their checked states are kept.
            standardRunCommand.Visibility = Visibility.Collapsed;
            clearScrean.Visibility = Visibility.Collapsed;
            responseAll.Visibility = Visibility.Collapsed;
            inNewTab.Visibility = Visibility.Collapsed;
            inSpecificTab.Visibility = Visibility.Collapsed;
            SpecificTabNumbersVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// checkbox event to visible different checkboxes in case of checkbox value changed : unchecked.
        /// </summary>
        private void backgroundRunCommand_Unchecked(object sender, RoutedEventArgs e)
        {
            standardRunCommand.Visibility = Visibility.Visible;
            clearScrean.Visibility = Visibility.Visible;
            responseAll.Visibility = Visibility.Visible;
            inNewTab.Visibility = Visibility.Visible;
            inSpecificTab.Visibility = Visibility.Visible;
            // The number panel returns only if "specific" is still checked, not unconditionally.
            SpecificTabNumbersVisibility = SpecificTabNumbersChecked ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
