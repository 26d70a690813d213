using System.Windows.Controls;

namespace SmartButtons.EasyMode
{
    /// <summary>
    /// The bottom row of an easy-mode command form: execute, cancel, and whether the form closes after execute.
    /// </summary>
    public partial class EasyModeFooter : UserControl
    {
        public EasyModeFooter()
        {
            InitializeComponent();
        }
    }
}
