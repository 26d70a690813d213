/*
 * Kinds of controls and actions, without explicit values, so each member's number depends on its
 * position; Exit is 0 and br is last.
 */
namespace SmartButtons.Models
{
    public enum ControlType
    {
        Exit,
        BookingFileBrowser,
        ApiCall, ArithmeticalOperation, BenchmarkPerPax, CheckComboBox, CheckListBox, ComboBox, ConditionalAction, DatePicker, DateTime,
        FileOperation, ForEach, GetString, JsSnippet, ManageCollection, QuestionsBlock, ReadFromExcel, RunCommand, RunExe, RunOtherButton,
        SetString, SetStringBlock, ShowMessage, Snippet, SnippetClass, SnippetMethod, StringOperation, TextBlock, TextBox, Variable, VariableMatch, br
    }
}
