/*
 * A user control that shows XML text in an editor, with a bottom panel that can be hidden. Its
 * copy button puts the editor text on the clipboard and closes the window when the control is that
 * window's direct content.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartButtons.Controls
{
    public partial class XmlEditor : UserControl
    {

        public string XmlCode { get; set; }

        public XmlEditor(string xml = "", bool isBottomPanel = true)
        {
            InitializeComponent();
            XmlCode = xml;
            // XmlCode is read at load time, so changes made to it before loading show up in the
            // editor.
            Loaded += (sender, args) =>
            {
                BottomPanel.Visibility = isBottomPanel ? Visibility.Visible : Visibility.Collapsed;
                TextEditor.Text = XmlCode;
            };


        }

        private void CopyToClipboardButton_OnClick(object sender, RoutedEventArgs e)
        {
            Clipboard.SetData(DataFormats.Text, TextEditor.Text);
            // Closes only when the direct parent is a Window.
            if (!(Parent is Window window))
            {
                return;
            }
            window.Close();
            
        }
    }
}
