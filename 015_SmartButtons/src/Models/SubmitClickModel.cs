/*
 * Bundles what a submit click works with: the button configuration, its config containers and the
 * current dialog window.
 */
using SmartButtons.ViewModels;
using System.Collections.Generic;
using System.Windows.Controls;
using Fenvato.Smartpoint.Common;

namespace SmartButtons.Models
{
    public class SubmitClickModel
    {
        public ButtonConfig ButtonConfig { get; set; }
        public List<ConfigContainer> ConfigItems { get; set; }
        public ISmartDialogWindow CurrentWindow { get; set; }
    }
}
