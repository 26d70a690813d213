using System.Windows.Documents;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views
{
    /// <summary>
    /// A control that adds a link to a bar line.
    /// </summary>
    public partial class BarTemplateLine : Span
    {
        /// <summary>
        /// Builds the link span from its XAML, which holds the TitleLink hyperlink.
        /// </summary>
        public BarTemplateLine() : base()
        {
            InitializeComponent();
        }
    }
}
