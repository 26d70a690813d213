/*
 * Borderless editor window that always opens centred on screen at 1050 by 650. It cannot be
 * resized below 600 by 300, and it sets its own name and title in code.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for editorWindow.xaml
    /// </summary>
    public partial class EditorWindow : Window
    {
        public EditorWindow()
        {
            InitializeComponent();
            WindowStyle = WindowStyle.None;
            Name = "editorWindow";
            Title = "Contoso Smart Buttons editor";
            MinHeight = 300;
            MinWidth = 600;
            Height = 650;
            Width = 1050;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
