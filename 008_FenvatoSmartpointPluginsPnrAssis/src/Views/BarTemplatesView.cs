/*
 * Rebuilds the paragraph's lines each time its DataContext changes, from that view model's
 * Templates.
 */
using System.Windows.Documents;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views
{
    /// <summary>
    /// The terminal paragraph listing the BAR templates, one line per template.
    /// </summary>
    public class BarTemplatesView : Paragraph
    {
        public BarTemplatesView()
        {
            this.DataContextChanged += (sender, args) =>
            {
                // Clearing first stops lines from an earlier data context piling up.
                this.Inlines.Clear();
                // The DataContext must be a BarTemplatesViewModel; any other value, null included,
                // makes this handler throw.
                foreach (ButtonViewModel template in ((BarTemplatesViewModel)this.DataContext).Templates)
                {
                    // Each line is bound to one template's ButtonViewModel; the LineBreak keeps
                    // one template per line.
                    this.Inlines.Add(new BarTemplateLine { DataContext = template });
                    this.Inlines.Add(new LineBreak());
                }
            };
        }
    }
}
