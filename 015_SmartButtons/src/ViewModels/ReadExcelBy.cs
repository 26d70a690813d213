/*
 * Range and ColumnAndRow share Row's value 0, so they compare equal to Row.
 */
namespace SmartButtons.ViewModels
{
    public enum ReadExcelBy { Row, Column, Cell, Range = Row, ColumnAndRow = Row }
}
