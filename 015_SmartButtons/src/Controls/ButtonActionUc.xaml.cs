/*
 * Lets the user edit action XML and submit it. The text is wrapped in an <Action> root and parsed,
 * and the children's markup is passed to UserControlSubmitted.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace SmartButtons.Controls
{
    public partial class ButtonActionUc
    {
        public Action<string> UserControlSubmitted { get; set; }
        public ButtonActionUc()
        {
            InitializeComponent();
        }
        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var parse = XElement.Parse($"<Action>{ActionCode}</Action>");
                var actionCode = string.Empty;
                // Only top-level child elements are kept, joined without separators. Loose text
                // between them is dropped.
                parse.Elements().ToList().ForEach(a => actionCode += a.ToString());
                UserControlSubmitted.Invoke(actionCode);
            }
            catch
            {
                MessageBox.Show("Invalid XML specified");
            }
        }
        public string ActionCode
        {
            get => TextActionCode.Text;
            set => TextActionCode.Text = value;
        }

    }
}
