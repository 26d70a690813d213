/*
 * Reads cell values from an Excel workbook through late-bound COM automation and stores them as
 * script variables on the button configuration. ProcessReadFromExcel resolves the configured path,
 * and when that path is a URL it first downloads the file to the temp folder. It then opens the
 * workbook in a new Excel instance and handles each configured entry in turn: it picks a
 * worksheet, reads a value list and an optional key list through GetValueListFromExcel, and joins
 * them into one variable. User cancellation is checked between steps. Once Excel is started, a
 * finally block closes it and releases the COM objects on every exit.
 */
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Helpers.UI;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using System.Net;
using System.IO;
using System.Linq;

namespace SmartButtons.ProcessingLogic
{
    /// <summary>
    /// Holds the button's variable store, the read settings and the view model used for
    /// cancellation checks; one instance serves one run of ProcessReadFromExcel.
    /// </summary>
    internal class ReadFromExcel
    {
        private readonly ButtonConfig _buttonConfig;
        private readonly ConfigContainer _configContainer;
        private readonly ButtonsVm _buttonVm;

        public ReadFromExcel(ButtonConfig buttonConfig, ConfigContainer configContainer, ButtonsVm buttonVm)
        {
            _buttonConfig = buttonConfig;
            _configContainer = configContainer;
            _buttonVm = buttonVm;
        }

        /// <summary>
        /// Returns false after a reported failure and true on cancellation or completion. Control
        /// also reaches the final return true after the outer catch has shown its error message.
        /// </summary>
        internal bool ProcessReadFromExcel()
        {
            if (_buttonVm.HandleUserRequestedCancellationOfScript(_buttonConfig))
            {
                return true;
            }

            var readFromExcel = _configContainer.ReadFromExcel;
            var readExlPath = _buttonConfig.InsertVariableFunct(readFromExcel.ExcelPath, decrypt: false, changeToUpper: false);
            // The test uses the path after variable insertion, so a URL that comes from a
            // variable is downloaded as well.
            if (readExlPath.ToLower().StartsWith("http"))
            {
                string fileName = string.Empty;
                string excelUrl = readExlPath;
                try
                {
                    // The URL is decoded before parsing, so a path ending in my%20file.xlsx yields
                    // the file name "my file.xlsx". LocalPath is the path part of the URL, and
                    // GetFileName keeps its last segment.
                    Uri uri = new Uri(WebUtility.UrlDecode(readExlPath));
                    if (uri.IsFile || uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    {
                        fileName = Path.GetFileName(uri.LocalPath);
                    }

                    // A URL path ending in a slash gives an empty file name, which leads to the
                    // error below instead of a download.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        readExlPath = Path.Combine(Path.GetTempPath(), fileName);
                        // The download takes the substituted URL and
                        // writes to the temp folder under the URL's file name. An existing file of
                        // the same name is replaced there.
                        new Classes.UpdateDialog().Download(excelUrl, readExlPath, true);
                    }
                    else
                    {
                        UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "Failed to find file name from URL " + readExlPath }, System.Windows.MessageBoxImage.Error);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // An exception here is only written to the console. Flow continues to the
                    // File.Exists check, which then tests the temp path if it was already
                    // assigned, or the URL string otherwise.
                    Console.WriteLine(ex);
                }
            }

            if (!File.Exists(readExlPath))
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "Failed to open Workbook from path " + readExlPath }, System.Windows.MessageBoxImage.Warning);
                return false;
            }

            if (_buttonVm.HandleUserRequestedCancellationOfScript(_buttonConfig))
            {
                return true;
            }

            dynamic xlApp = null;
            dynamic xlWorkBook = null;
            dynamic xlWordSheet = null;
            try
            {
                // GetTypeFromProgID returns null when no Excel COM server is registered on the
                // machine, which is the case reported here.
                var xlAppType = Type.GetTypeFromProgID("Excel.Application");
                if (xlAppType == null)
                {
                    UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "Microsoft Excel is required to run this task." }, System.Windows.MessageBoxImage.Error);
                    return false;
                }
                xlApp = Activator.CreateInstance(xlAppType);
                // The interop objects are held as dynamic, so member names are bound at run time
                // and a wrong member fails only when it is reached.
                xlWorkBook = xlApp.Workbooks.Open(readExlPath);
                if (_buttonVm.HandleUserRequestedCancellationOfScript(_buttonConfig))
                {
                    return true;
                }
                foreach (var data in readFromExcel.ExcelInfos)
                {
                    var items = new List<string>();
                    // The sheet is reset for each entry so that a failed name lookup cannot fall
                    // back to the previous entry's worksheet.
                    xlWordSheet = null;
                    if (!string.IsNullOrEmpty(data.SheetName))
                    {
                        // Excel's Worksheets collection is indexed from 1. Names are compared
                        // case-insensitively and the first match wins.
                        for (int sheet = 1; sheet <= xlWorkBook.Worksheets.Count; sheet++)
                        {
                            if (xlWorkBook.Worksheets[sheet].Name.ToLower() == data.SheetName?.ToLower())
                            {
                                xlWordSheet = xlWorkBook.Worksheets[sheet];
                                break;
                            }
                        }
                    }
                    else
                    {
                        xlWordSheet = xlWorkBook.ActiveSheet;
                    }

                    if (xlWordSheet == null)
                    {
                        UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "Failed to open Worksheet." }, System.Windows.MessageBoxImage.Warning);
                        return false;
                    }

                    if (_buttonVm.HandleUserRequestedCancellationOfScript(_buttonConfig))
                    {
                        return true;
                    }
                    List<string> valueList = null;
                    try
                    {
                        // Passing 1 reads the value cells. GetValueListFromExcel reports its own
                        // format errors and throws on cancellation, so this catch only turns those
                        // into a false return.
                        valueList = GetValueListFromExcel(xlWordSheet, data, 1);
                    }
                    catch
                    {
                        return false;
                    }
                    List<string> keyItems = null;
                    // Any of the three key fields enables the key read, but GetValueListFromExcel
                    // only looks at the key field for the entry's ReadBy mode. A key set for
                    // another mode makes it return null, and the message below follows.
                    if (!string.IsNullOrEmpty(data.FromRowKey) || !string.IsNullOrEmpty(data.FromColumnKey) || !string.IsNullOrEmpty(data.CellKey))
                    {
                        try
                        {
                            keyItems = GetValueListFromExcel(xlWordSheet, data, 2);
                        }
                        catch
                        {
                            return false;
                        }

                        if (keyItems == null)
                        {
                            UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "Failed to read key data from Worksheet." }, System.Windows.MessageBoxImage.Warning);
                            return false;
                        }

                        // Values and keys are paired by index, so both lists must have the same
                        // length.
                        if (keyItems.Count != valueList.Count)
                        {
                            UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "Key data count is not equal to value data count from Worksheet." }, System.Windows.MessageBoxImage.Warning);
                            return false;
                        }
                    }

                    if (keyItems != null)
                    {
                        for (int index = 0; index < keyItems.Count; index++)
                        {
                            // Each item is the value and its key joined by "**". For example,
                            // values A and B with keys 1 and 2 give "A**1;B**2" after the join
                            // below.
                            items.Add(valueList[index] + "**" + keyItems[index]);
                        }
                    }
                    else
                    {
                        items = valueList;
                    }

                    // When nothing was read, the variable is not assigned, so any value it already
                    // held stays.
                    if (items.Count > 0)
                    {
                        _buttonConfig.VariableVsdValue[data.VarName] = string.Join(";", items);
                    }
                }
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "An error occurred while processing Excel file." + Environment.NewLine + "Error message:" + ex.Message }, System.Windows.MessageBoxImage.Warning);
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                // Each cleanup step has its own try, so a failure in one does not skip the others.
                // The workbook is closed without saving, then Excel quits, and only then are the
                // references released, sheet first and application last.
                try
                {
                    if (xlWorkBook != null)
                    {
                        xlWorkBook.Close(false);
                    }
                }
                catch
                {
                }

                try
                {
                    if (xlApp != null)
                    {
                        xlApp.Quit();
                    }
                }
                catch
                {
                }
                try
                {
                    ReleaseObject(ref xlWordSheet);
                }
                catch
                {
                }
                try
                {
                    ReleaseObject(ref xlWorkBook);
                }
                catch
                {
                }
                try
                {
                    ReleaseObject(ref xlApp);
                }
                catch
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Marshal.ReleaseComObject drops the runtime wrapper's reference to the COM object. The
        /// caller's variable is set to null even when the release throws. GC.Collect then runs so
        /// that wrappers with no remaining references are collected.
        /// </summary>
        private void ReleaseObject(ref object obj)
        {
            if (obj == null)
            {
                return;
            }
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception)
            {
                obj = null;
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// readValueOrKey 2 reads the key cells and any other value reads the value cells. Returns
        /// null when the key field for the entry's mode is empty. Throws after showing a message
        /// when a cell address fails validation, and throws "Break script" on cancellation.
        /// </summary>
        private List<string> GetValueListFromExcel(dynamic workSheet, ExcelInfo data, int readValueOrKey)
        {
            List<string> valueList = new List<string>();
            string fromCell = string.Empty;
            string toCell = string.Empty;
            string key = string.Empty;
            string fromColumn = string.Empty;
            if (data.ReadBy == ReadExcelBy.Range)
            {
                if (readValueOrKey == 2)
                {
                    if (string.IsNullOrWhiteSpace(data.FromRowKey))
                    {
                        //No Key is defined
                        return null;
                    }

                    key = data.FromRowKey;
                }
                else
                {
                    key = data.FromRow;
                }
                // In Range mode the row is fixed and the columns vary. FromColumn B, FromRow 3 and
                // ToColumn E give B3 to E3, and the key list uses the same columns on the
                // FromRowKey row.
                fromCell = data.FromColumn + key;
                if (string.IsNullOrEmpty(data.ToColumn))
                {
                    toCell = string.Empty;
                }
                else
                {
                    toCell = data.ToColumn + key;
                }
            }
            else if (data.ReadBy == ReadExcelBy.Column)
            {
                if (readValueOrKey == 2)
                {
                    if (string.IsNullOrEmpty(data.FromColumnKey))
                    {
                        //No Key is defined
                        return null;
                    }

                    fromColumn = data.FromColumnKey;
                }
                else
                {
                    fromColumn = data.FromColumn;
                }
                // In Column mode the column is fixed and the rows vary. FromColumn C, FromRow 2
                // and ToRow 10 give C2 to C10, and the key list uses FromColumnKey over the same
                // rows.
                fromCell = fromColumn + data.FromRow;
                if (string.IsNullOrWhiteSpace(data.ToRow))
                {
                    toCell = string.Empty;
                }
                else
                {
                    toCell = fromColumn + data.ToRow;
                }
            }
            else if (data.ReadBy == ReadExcelBy.Cell)
            {
                if (readValueOrKey == 2)
                {
                    if (string.IsNullOrEmpty(data.CellKey))
                    {
                        //No Key is defined
                        return null;
                    }

                    fromCell = data.CellKey;
                    toCell = data.CellKey;
                }
                else
                {
                    fromCell = data.Cell;
                    toCell = data.Cell;
                }
            }
            // Variables are inserted after the address is built, so column or row parts held in
            // variables resolve here before validation.
            fromCell = _buttonConfig.InsertVariableFunct(fromCell, decrypt: false, changeToUpper: false);
            toCell = _buttonConfig.InsertVariableFunct(toCell, decrypt: false, changeToUpper: false);
            dynamic columnRowData = null;
            if ((!string.IsNullOrEmpty(fromCell) && !Helper.CellValidationRegex.IsMatch(fromCell))
                || (!string.IsNullOrEmpty(toCell) && !Helper.CellValidationRegex.IsMatch(toCell)))
            {
                var errorMessage = "Cell range wrong format - [" + fromCell + ":" + toCell + "]";
                if (data.ReadBy == ReadExcelBy.Cell)
                {
                    errorMessage = "Cell wrong format - [" + fromCell + "]";
                }
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "Failed to read from excel!", errorMessage }, System.Windows.MessageBoxImage.Warning);
                // The message is shown before the throw, and the callers return false without
                // showing a second one.
                throw new Exception(errorMessage);
            }

            if (string.IsNullOrEmpty(toCell))
            {
                if (data.ReadBy == ReadExcelBy.Range)
                {
                    // The last used column is the used range's first column plus its width minus
                    // one. A used area starting at column 2 and four columns wide gives 5, which
                    // GetExcelColumnName turns into E.
                    int colNumber = workSheet.UsedRange.Column + workSheet.UsedRange.Columns.Count - 1;
                    // key was stored before variable insertion, so it is resolved again here to
                    // build the end address.
                    key = _buttonConfig.InsertVariableFunct(key, decrypt: false, changeToUpper: false);
                    string colName = GetExcelColumnName(colNumber);
                    // With no ToColumn set, the range runs to the last column of the sheet's
                    // used area.
                    columnRowData = workSheet.Range[fromCell, colName + key].Value2;
                }
                else
                {
                    // The last used row is found in the same way: a used area starting at row 3
                    // with 10 rows ends at row 12.
                    int totalRows = workSheet.UsedRange.Row + workSheet.UsedRange.Rows.Count - 1;
                    fromColumn = _buttonConfig.InsertVariableFunct(fromColumn, decrypt: false, changeToUpper: false);
                    // With no ToRow set, the range runs to the last row of the sheet's used
                    // area.
                    columnRowData = workSheet.Range[fromCell, fromColumn + totalRows].Value2;
                }
            }
            else
            {
                columnRowData = workSheet.Range[fromCell, toCell].Value2;
            }

            // Value2 of a multi-cell range is a two-dimensional array, which foreach walks row by
            // row. A single cell gives a scalar, handled in the else branch below.
            if (columnRowData is System.Collections.IEnumerable && !(columnRowData is string))
            {
                foreach (var item in columnRowData)
                {
                    if (item == null)
                    {
                        // Without SkipEmptyCells, the first empty cell ends the list, so values
                        // after a gap are not read.
                        if (!data.SkipEmptyCells)
                        {
                            break;
                        }

                        continue;
                    }
                    string value = item.ToString();
                    if (data.SkipEmptyCells && string.IsNullOrEmpty(value))
                    {
                        continue;
                    }
                    valueList.Add(value);
                }
            }
            else if (columnRowData != null)
            {
                string value = columnRowData.ToString();
                valueList.Add(value);
            }


            // Cancellation is reported by throwing, and the catch around each call turns it into a
            // false return.
            if (_buttonVm.HandleUserRequestedCancellationOfScript(_buttonConfig))
            {
                throw new Exception("Break script");
            }
            return valueList;
        }

        /// <summary>
        /// Converts a 1-based column number to letters in base 26 with no zero digit; 65 is the
        /// code of A. For 28: (27 % 26) gives 1 and the letter B, then (28 − 1) / 26 leaves 1,
        /// which gives A, so the result is AB. For 26 the result is Z, and 0 or less gives an empty
        /// string.
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            string columnName = "";
            while (columnNumber > 0)
            {
                int remainder = (columnNumber - 1) % 26;
                columnName = Convert.ToChar(65 + remainder) + columnName;
                columnNumber = (columnNumber - remainder) / 26;
            }
            return columnName;
        }
    }
}
