using System.Windows.Media;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form
{
    /// <summary>
    /// The global values form. When it is shown on emulation the agent may choose not to see it again; that
    /// choice is kept in the user's settings.
    /// </summary>
    public class GlobalValuesViewModel : DynamicFormViewModel
    {
        public GlobalValuesViewModel(AccountActivity accountActivity, ImageSource logoStream, string title, bool showOnEmulation)
            : base(accountActivity, logoStream, title)
        {
            this.IsDontShowAgainCheckBoxVisible = showOnEmulation;
        }

        public string DontShowAgainLabel => Resources.GlobalValues_DontShowAgain;

        public bool DontShowAgain
        {
            get => Settings.Default.DoNotShowGlobalValuesAgain;
            set
            {
                Settings.Default.DoNotShowGlobalValuesAgain = value;
                Settings.Default.Save();
                this.OnPropertyChanged(nameof(this.DontShowAgain));
            }
        }
    }
}
