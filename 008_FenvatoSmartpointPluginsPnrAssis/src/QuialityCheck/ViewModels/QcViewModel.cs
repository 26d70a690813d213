/*
 * Holds the data a quality-check view binds to: check groups (each with a label, tooltip and
 * state) split into left and right columns, extra messages, an image, an activity name, visibility
 * flags for three buttons, and the update and continue commands. The visibility of the
 * extra-information area is derived from whether any messages exist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Fenvato.MvvmHelper.ViewModels;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.QuialityCheck.ViewModels
{
    public class QcViewModel
    {
        public QcViewModel()
        {
            // The lists start empty rather than null, so AdditionalInformationVisibility can call
            // Any() before anything is added; with no messages it yields Collapsed.
            LeftColumn                     = new List<QualityCheckGroupViewModel>();
            RightColumn                    = new List<QualityCheckGroupViewModel>();
            AdditionalMessages             = new List<string>();
        }

        public List<QualityCheckGroupViewModel> LeftColumn { get; set; }
        public List<QualityCheckGroupViewModel> RightColumn { get; set; }
        public List<string> AdditionalMessages { get; set; }
        public ImageSource                      ImageSource { get; set; }
        public string                           ActivityName { get; set; }
        public Visibility                       UpdateVisibility { get; set; }
        public Visibility                       CloseVisibility { get; set; }
        public Visibility                       ContinueVisibility { get; set; }

        /// <summary>
        /// Recomputed on every read from the current list, so messages added later change the
        /// result; assigning null to AdditionalMessages makes Any() throw.
        /// </summary>
        public Visibility AdditionalInformationVisibility => AdditionalMessages.Any() ? Visibility.Visible : Visibility.Collapsed;

        public ICommand      UpdateCommand   { get; set; }
        public ICommand      ContinueCommand { get; set; }
    }

    public class QualityCheckGroupViewModel : ViewModelBase
    {
        public string            Label        { get; set; }
        public string            ToolTip      { get; set; }
        public QualityCheckState State        { get; set; }
    }
}
