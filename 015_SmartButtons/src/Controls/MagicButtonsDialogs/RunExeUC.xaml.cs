/*
 * Lets the user choose an executable and enter arguments, then inserts a RunExe element built from
 * them into the speed list editor through SpeedListEditor.UpdateTextAction and closes the hosting
 * window. The control is its own DataContext, and ExePath raises PropertyChanged, so a path set by
 * BrowseClicked reaches anything bound to it. uc_Loaded looks up the hosting window and stores it
 * in w, and every drag, maximize, close and key handler acts on that field, so they rely on Loaded
 * having run first. Enter inserts and Escape closes.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Microsoft.Win32;
using SmartButtons.Controls.MagicButtonsDialogs;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for RunExeUC.xaml
    /// </summary>
    public partial class RunExeUC : UserControl, INotifyPropertyChanged
    {
        #region private props
        /// <summary>
        /// Backing field for ExePath. It stays null until the user types a path or picks one with
        /// Browse.
        /// </summary>
        private string _ExePath;
        /// <summary>
        /// Hosting window. It is assigned in uc_Loaded and is null before then.
        /// </summary>
        Window w;
        #endregion

        #region public props
        public string ExePath
        {
            get
            {
                return this._ExePath;
            }
            set
            {
                this._ExePath = value;
                this.RaisePropertyChanged("ExePath");
            }
        }
        #endregion

        #region constructor
        public RunExeUC()
        {
            // Makes the control its own binding source before the XAML elements are created, so
            // their bindings resolve against ExePath.
            this.DataContext = this;
            this.InitializeComponent(); 
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Trims the arguments and escapes XML special characters before inserting them. For
        /// example, path C:\a.exe with arguments x &amp; y gives &lt;RunExe
        /// FileName="C:\a.exe"&gt;&lt;Arguments&gt;x &amp;amp; y&lt;/Arguments&gt;&lt;/RunExe&gt;.
        /// If the path is blank, the FileName attribute is left out. The dialog closes after the
        /// insert.
        /// </summary>
        private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            SpeedListEditor.UpdateTextAction("<RunExe" + this.AddAttribute("FileName", this.ExePath) + "><Arguments>" + System.Security.SecurityElement.Escape(args.Text.Trim())
                + "</Arguments></RunExe>");
            this.CloseButton_Click(null, (MouseButtonEventArgs)null);
        }

        /// <summary>
        /// Trims the value. Null, empty or whitespace-only input returns an empty string, so the
        /// attribute is omitted. Any other value returns a leading space plus name="value".
        /// </summary>
        private string AddAttribute(string attribute, string txt)
        {
            txt = txt?.Trim();

            return string.IsNullOrEmpty(txt) ? "" : " " + attribute + "=\"" + txt + "\"";
        }

        private void HederWindowDrag_Event(object sender, MouseButtonEventArgs e)
        {
            w.DragMove();
        }

        /// <summary>
        /// A toggle happens only on a double-click, where ClickCount is 2. Single clicks do nothing
        /// here.
        /// </summary>
        private void DoubleClickToMaxMin(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (w.WindowState == WindowState.Maximized)
                {
                    w.WindowState = WindowState.Normal;
                    return;
                }
                w.WindowState = WindowState.Maximized;
            }
        }

        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            w.Close();
        }

        private void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (w.WindowState == WindowState.Maximized)
            {
                w.WindowState = WindowState.Normal;
                return;
            }
            w.WindowState = WindowState.Maximized;

        }

        /// <summary>
        /// This routed-event overload forwards to the mouse overload, so both kinds of close
        /// control end in w.Close().
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseButton_Click(null, (MouseButtonEventArgs)null);
        }

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            w = Window.GetWindow(this);
            // The handler is attached to the window, not the control, so Enter and Escape work
            // wherever focus sits inside the window.
            w.KeyDown += ComboBoxUC_KeyDown;
        }

        /// <summary>
        /// Both keys are tested independently. Return inserts the element, which also closes the
        /// window.
        /// </summary>
        private void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.CloseButton_Click(null, (MouseButtonEventArgs)null);
            }
            if (e.Key == Key.Return)
            {
                this.InsertCode_ButtonClisk(null, null);
            }
        }

        /// <summary>
        /// The dialog offers only .exe files. ExePath changes only when ShowDialog returns true, so
        /// cancelling keeps the previous path.
        /// </summary>
        private void BrowseClicked(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.DefaultExt = ".exe";
            dialog.Filter = "Application (.exe)|*.exe";

            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                string fileName = dialog.FileName;
                this.ExePath = fileName;
            }
        }
        #endregion

        #region interface events
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // test and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


    }
}
