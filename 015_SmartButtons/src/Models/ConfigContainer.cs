/*
 * Defines the data shapes that hold a parsed button script. ConfigContainer is one script step: a
 * Type and Name, question fields, and an optional payload object for each kind of step, such as a
 * terminal command, screen read or write, Excel read, condition, loop, date, collection handling,
 * API call, script snippet or file operation. Its constructor creates the UI control list, the
 * question block list and an empty IfConditionData, so those three are set on a new instance while
 * every other payload starts null. ExcelInfo.IsValid checks that each Excel read mode has the
 * fields it needs.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Linq;
using SmartButtons.ViewModels;

namespace SmartButtons.Models
{
    public class ConfigContainer
    {		
		public SetString SetString { get; set; }
		public GetStrFromDisplay GetString { get; set; }
		public string NewVarOrString { get; set; }
		public string ToStringFormat { get; set; }	
		public ReadFromExcelTag ReadFromExcel { get; set; }
		public IfConditionData ConditionalAction { get; set; }
		public TerminalCommand RunCommand { get; set; }
		public List<XElement> QuestionsBlock { get; set; }
		public string Type { get; set; }
		public string Name { get; set; }
		public string Question { get; set; }
		public string Value { get; set; }
		public int Width { get; set; }
		/// <summary>
		/// Typed as object so any control made for the step can be held here; readers must cast it.
		/// </summary>
		public object UIControl { get; set; }
		public List<UIControlsCollection> UIControlList { get; set; }
		public bool IfShowInTerminal { get; set; }
		public bool InNewTab { get; set; }
        public ForEachElements ForEachEle { get; set; }
        public CurrentDateTime DateTimeElement { get; set; }
        public ManageCollectionElement ManageCollectionEle { get; set; }
        public bool IsGeneralStorage { get; set; }
        public bool IsFirstItemSelectionBlocked { get; set; }
        /// <summary>
        /// Internal, so only this assembly can reach it. Unlike the lists set in the constructor,
        /// it starts null.
        /// </summary>
        internal Dictionary<string, string> CustomAttributes { get; set; }
        public SmartButtons.Models.ApiCallElement ApiCallData { get; set; }
        public List<ValidationRule> Rules { get; set; }
        public System.Windows.Point Coordinates { get; set; }
        public JsSnippetData JsSnippet { get; set; }
        public SmartButtons.Models.FileOperationData FileOperation { get; set; }
        /// <summary>
        /// Tab order index for the input element in the question dialog
        /// </summary>
        public int TabIndex { get; set; }
		public ConfigContainer()
		{
			UIControlList = new List<UIControlsCollection>();
            QuestionsBlock = new List<XElement>();
            // The new IfConditionData still has a null Condition and null TrueXElements and
            // FalseXElements, so code must not assume those branch lists exist.
            ConditionalAction = new IfConditionData();
		}
	}

    /// <summary>
    /// Holds script code, an array of scripts to load, and a variable name.
    /// </summary>
    public class JsSnippetData
    {
        public string JsCode { get; set; }
        public string[] ScriptToLoad { get; set; }
        public string VarName { get; set; }
    }

    /// <summary>
    /// Describes one collection operation with four enum values: the action, the key-or-value
    /// choice to act on, the key-or-value choice to return, and the distinct mode.
    /// </summary>
    public class ManageCollectionElement
    {
        public SmartButtons.Models.CmbManagingCollectionActionType ActionType { get; set; }
        public SmartButtons.Models.CmbManagingCollectionKeyValue OperateOnKeyValue { get; set; }
        public SmartButtons.Models.CmbManagingCollectionKeyValue ReturnKeyValue { get; set; }
        public SmartButtons.Models.DistinctEnumType UniqueType { get; set; }
    }

    /// <summary>
    /// Settings for producing date-time text. It holds an output format, a language and a time
    /// zone, int offsets in days, hours and minutes (which may be negative), and the format and
    /// language used to parse an input date.
    /// </summary>
    public class CurrentDateTime
    {
        public string DateTimeFormat { get; set; }
        public string Language { get; set; }
        public string TimeZone { get; set; }
        public int AddOrRemoveDays { get; set; }
        public int AddOrRemoveHours { get; set; }
        public int AddOrRemoveMinutes { get; set; }
        public string InputDateTimeFormat { get; set; }
        public string InputDateLanguage { get; set; }
    }

    public class UIControlsCollection
    {
        public string Type { get; set; }
        public object UIControl { get; set; }
    }

    /// <summary>
    /// Options for one terminal command. Both OutputWindow numbers are 0 unless set.
    /// </summary>
    public class TerminalCommand
    {
        public string Command { get; set; }
        public bool RunInBackground { get; set; }
        public bool WithoutRefreshPnrViewer { get; set; }
        public bool ClearScreen { get; set; }
        public bool StandardCommand { get; set; }
        public bool ResponseAll { get; set; }
        public bool InNewTab { get; set; }
        public int OutputWindowFirstNumber { get; set; }
        public int OutputWindowSecondNumber { get; set; }
    }

    /// <summary>
    /// Holds a condition string and the XML elements for its true and false branches, each branch
    /// with its own easy-mode flag.
    /// </summary>
    public class IfConditionData
    {
        public string Condition { get; set; }
        public List<XElement> TrueXElements { get; set; }
        public List<XElement> FalseXElements { get; set; }
        public bool TrueEasyMode { get; set; }
        public bool FalseEasyMode { get; set; }
    }

    public class ForEachElements
    {
        public bool EasyMode { get; set; }
        public List<string> ElementsList { get; set; }
        public string ElementsString { get; set; }
        public List<XElement> ActionXElements { get; set; }
        public ForStatementTemplate ForStatement { get; set; }
        public ForEachElements()
        {
            ElementsList = new List<string>();
        }

        /// <summary>
        /// Evaluates to false for a null list (null &gt; 0 is false) or an empty one, and to true
        /// for one or more items. The constructor creates an empty list, so a new instance reports
        /// false.
        /// </summary>
        public bool IsForEachLoop => ElementsList?.Count > 0;
    }

    /// <summary>
    /// Start, end and step are kept as strings and must be converted to numbers before a loop can
    /// use them.
    /// </summary>
    public class ForStatementTemplate
    {
        public string StartNumber { get; set; }
        public string EndNumber { get; set; }
        public string Step { get; set; }
    }

    public class XElementsAndCP
    {
        public List<ConfigContainer> configItems { get; set; }
        public List<XElement> CommandProcessing { get; set; }
    }

    /// <summary>
    /// Describes where to read text from the display: either a regular expression, or a row, column
    /// and length, plus flags for single match and single line.
    /// </summary>
    public class GetStrFromDisplay
    {
        public string RegExSearch { get; set; }
        public int Row { get; set; }
        public int Length { get; set; }
        public int Column { get; set; }
        public bool SingleMatch { get; set; }
        public bool SingleLine { get; set; }
    }

    /// <summary>
    /// A list of row/column/text writes, plus the row and column of an Enter click.
    /// </summary>
    public class SetString
    {
        public List<SetStringData> SetStringList { get; set; }
        public int EnterClickLineNumber { get; set; }
        public int EnterClickColumnNumber { get; set; }
    }

    public class SetStringData
    {
        public int Row { get; set; }
        public string StringContent { get; set; }
        public int Column { get; set; }
    }

    /// <summary>
    /// Holds a date picker together with its output format, language, day offset, optional current
    /// and fixed dates, a null-default flag, and input parsing settings.
    /// </summary>
    public class DatePickerCollection
    {
        public System.Windows.Controls.DatePicker DatePickerControl { get; set; }
        public string ToStringFormat { get; set; }
        public string Language { get; set; }
        public int AddDays { get; set; }
        public System.DateTime? Date { get; set; }
        public bool IsNullDefault { get; set; }
        public System.DateTime? FixedDate { get; set; }
        public string InputDateTimeFormat { get; set; }
        public string InputDateLanguage { get; set; }
    }

    /// <summary>
    /// An Excel file path with a list of ExcelInfo entries, each naming a variable to fill.
    /// </summary>
    public class ReadFromExcelTag
    {
        public string ExcelPath { get; set; }
        public List<ExcelInfo> ExcelInfos { get; set; }
    }

    public class ExcelInfo
    {
        public string VarName { get; set; }
        public string SheetName { get; set; }
        public ReadExcelBy ReadBy { get; set; }
        public string FromColumn { get; set; }
        public string FromColumnKey { get; set; }
        public string ToColumn { get; set; }
        public string FromRow { get; set; }
        public string FromRowKey { get; set; }
        public string ToRow { get; set; }
        public string Cell { get; set; }
        public string CellKey { get; set; }
        public bool SkipEmptyCells { get; set; }

        /// <summary>
        /// Checks only that the strings each mode needs are non-empty; it never parses them.
        /// ColumnAndRow needs FromRow, FromColumn and ToColumn. Column needs FromRow, ToRow and
        /// FromColumn. Cell needs Cell. Any other ReadBy value returns false. For example, ReadBy
        /// Cell with Cell "B2" gives true, and ReadBy Column with an empty ToRow gives false.
        /// </summary>
        public bool IsValid()
        {
            if (ReadBy == ReadExcelBy.ColumnAndRow)
            {
                if (string.IsNullOrEmpty(FromRow) == false && string.IsNullOrEmpty(FromColumn) == false && string.IsNullOrEmpty(ToColumn) == false)
                {
                    return true;
                }
            }
            else if (ReadBy == ReadExcelBy.Column)
            {
                if (string.IsNullOrEmpty(FromRow) == false && string.IsNullOrEmpty(ToRow) == false && string.IsNullOrEmpty(FromColumn) == false)
                {
                    return true;
                }
            }
            else if (ReadBy == ReadExcelBy.Cell)
            {
                if (string.IsNullOrEmpty(Cell) == false)
                {
                    return true;
                }
            }

            return false;
        }
    }
    public class ForecastItem
    {
        public System.DateTime Date { get; set; }

        public string Description { get; set; }

        public string DisplayableDate
        {
            // Returns the DayOfWeek enum name, such as "Monday", whatever the current culture is.
            get { return Date.DayOfWeek.ToString(); }
        }

        public System.Windows.Media.Imaging.BitmapImage Icon { get; set; }

        public double Pressure { get; set; }

        public string PressureUnits { get; set; }

        public int Symbol { get; set; }

        public double Temperature { get; set; }

        public string TemperatureUnits { get; set; }
    }

    /// <summary>
    /// Describes one XML element that may be used: its display name, template, description and a
    /// list of possible attributes with values.
    /// </summary>
    public class PossibleXmlElements
    {
        public bool IsForEasyMode { get; set; }
        public bool IsSectionElement { get; set; }
        public string DisplayName { get; set; }
        public bool ShowButton { get; set; }
        public string ControlName { get; set; }
        public string Description { get; set; }
        public string Template { get; set; }
        public string ElementName { get; set; }
        public List<PossibleAttributesData> PossibleAttributes { get; set; }
    }

    public class PossibleAttributesData
    {
        public string Atribute { get; set; }
        public string Value { get; set; }
    }
}
