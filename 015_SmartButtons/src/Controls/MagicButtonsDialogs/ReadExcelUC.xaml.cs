/*
 * Collects an Excel workbook path and a set of ExcelInfoUC rows, checks them, and writes a
 * <ReadFromExcel> XML block into the editor through SpeedListEditor.UpdateTextAction. The block
 * holds the path as CDATA, followed by each row's own XML. Rows are found by walking the visual
 * tree under ExcelInfoContainer, so the rows currently displayed are the ones validated and
 * serialized. Focus is put on the path box when the control and its first row load, and the view
 * model is disposed on unload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using SmartButtons.Classes;
using SmartButtons.ViewModels;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for ReadExcelUC.xaml
    /// </summary>
    public partial class ReadExcelUC
    {
        /// <summary>
        /// Lets ExcelInfoUC_Loaded move focus only for the first row that loads, so later rows do
        /// not pull focus back again.
        /// </summary>
        private bool _firstChildControlLoaded = false;
        public ReadExcelUC()
        {
            InitializeComponent();
        }

        private void SubmitButton_Clicked(object sender, RoutedEventArgs e)
        {
            var anyErrorFound = false;

            ErrorExcelPath.Visibility = Visibility.Hidden;

            if (string.IsNullOrEmpty(Excelpath.Text))
            {
                ErrorExcelPath.Visibility = Visibility.Visible;
                anyErrorFound = true;
            }

            // FindVisualChildren never returns null, so an empty list is the case that marks "no
            // rows" as an error.
            var excelInfoRows = FindVisualChildren<ExcelInfoUC>(ExcelInfoContainer);

            if (excelInfoRows?.Count == 0)
            {
                anyErrorFound = true;
            }

            if (excelInfoRows != null)
            {
                // Every row is validated without stopping at the first failure, so each one shows
                // its own errors; any failure, a missing path or having no rows leaves the dialog
                // open.
                foreach (var child in excelInfoRows)
                {
                    if (!child.ValidateControl())
                    {
                        anyErrorFound = true;
                    }
                }

                if (anyErrorFound)
                {
                    return;
                }

                var generatedXml = new XDocument(new XElement("ReadFromExcel"));
                if (generatedXml.Root != null)
                {
                    generatedXml.Root.Add(new XElement("ExcelPath", new XCData(Excelpath.Text)));

                    foreach (var child in excelInfoRows)
                    {
                        var xd = new XmlDocument { XmlResolver = null }; //disable xmlresolver to remove CA3075 vulnerability
                        // Each row's XML string is parsed and converted so that it is added as
                        // child elements rather than as escaped text.
                        xd.LoadXml(child.GenerateXml());
                        generatedXml.Root.Add(Helper.ConvertToXElement(xd));
                    }

                   
                }

                SpeedListEditor.UpdateTextAction.Invoke(generatedXml.ToString());
            }

            Window.GetWindow(this)?.Close();
        }

        /// <summary>
        /// Depth-first search that also descends into matching children, so nested matches are
        /// returned too, in visual-tree order; a null root gives an empty list.
        /// </summary>
        public static List<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            var foundVisualChildrens = new List<T>();

            if (depObj == null) return foundVisualChildrens;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                if (child is T correctChild)
                {
                    foundVisualChildrens.Add(correctChild);
                }
                var childrensFound = FindVisualChildren<T>(child);
                if (childrensFound != null && childrensFound.Any())
                {
                    foreach (var children in childrensFound)
                    {
                        foundVisualChildrens.Add(children);
                    }
                }
            }
            return foundVisualChildrens;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ReadExcelVm)?.Dispose();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Excelpath.Focus();
            Keyboard.Focus(Excelpath);
        }

        private void ExcelInfoUC_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_firstChildControlLoaded)
            {
                this.Excelpath.Focus();
                Keyboard.Focus(Excelpath);
                _firstChildControlLoaded = true;
            }
        }

        private void ButtonBrowseFile_OnClick(object sender, RoutedEventArgs e)
        {
            // The path is changed only when the user confirms a file.
            var openFileDialog = new Microsoft.Win32.OpenFileDialog { Filter = "Excel Workbook|*.xlsx;*.xls;" };

            var result = openFileDialog.ShowDialog();

            if (result == true)
                Excelpath.Text = openFileDialog.FileName;
        }
    }
}
