/*
 * Extends the controls group with a caller-supplied context object and keeps two values beside it:
 * a display string built by FormatterHelper, and a visibility that collapses the whole contextual
 * group when it has no controls.
 */
using System.Linq;
using System.Windows;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group
{
    public class ContextualControlsGroupViewModel : ControlsGroupViewModel
    {
        public ContextualControlsGroupViewModel(AccountActivityGroup group, object context) : base(group)
        {
            this.Context = context;
            this.ContextDescription = FormatterHelper.GetDisplayFormat(context);
            // This is computed once, from the controls the base constructor built. Replacing
            // Controls later does not update it, and this property raises no change notification.
            this.ContextualGroupVisibility = base.Controls.Any() ? Visibility.Visible : Visibility.Collapsed;
        }

        public object Context { get; set; }

        public string ContextDescription { get; set; }

        public Visibility ContextualGroupVisibility { get; set; }
    }
}
