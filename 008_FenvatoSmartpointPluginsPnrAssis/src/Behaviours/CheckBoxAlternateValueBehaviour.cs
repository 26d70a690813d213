/*
 * Attaches to a Label; attaching runs no setup of its own, and detaching only runs the base
 * Behavior's detach logic.
 */
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours
{
    internal class CheckBoxAlternateValueBehaviour : System.Windows.Interactivity.Behavior<Label>
    {
        protected override void OnAttached()
        {
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
