/*
 * Field types a control reports through FieldType; TextBox is the default 0.
 */
namespace SmartButtons.Models.DynamicWindow
{
    public enum EnumFieldType
    {
        TextBox,
        ComboBox,
        CheckBox,
        DatePicker,
        CheckListBox,
        Variable,
        Image,
        GroupBox,
        TextBlock,
        NotApplicable,
        Button
    }
}
