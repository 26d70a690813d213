using System.Windows;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group
{
    /// <summary>
    /// The visibility rule of a group: shown, hidden or disabled by the value of another control, or overridden.
    /// </summary>
    public class GroupVisibilityViewModel : ViewModelBase
    {
        private Visibility? overridenVisibility;
        private bool isVisibleDynamically = true;

        public GroupVisibilityViewModel(GroupVisibility groupVisibility)
        {
            if (groupVisibility != null)
            {
                this.DependantControl = groupVisibility.Control?.UniqueName;
                this.Field = groupVisibility.Field;
                this.Value = groupVisibility.Value;
                this.OperatorType = (eOperatorType)groupVisibility.OperatorType;
                this.OperationType = (eOperationType)groupVisibility.OperationType;
            }
        }

        public Visibility? OverridenVisibility
        {
            get => this.overridenVisibility;
            set
            {
                this.overridenVisibility = value;
                this.OnPropertyChanged(nameof(this.OverridenVisibility));
            }
        }

        public bool IsVisibleDynamically
        {
            get => this.isVisibleDynamically;
            set
            {
                this.isVisibleDynamically = value;
                this.OnPropertyChanged(nameof(this.IsVisibleDynamically));
            }
        }

        /// <summary>Unique name of the control whose value decides the visibility.</summary>
        public string DependantControl { get; }

        /// <summary>"DESC" compares the control's description, anything else its value.</summary>
        public string Field { get; }

        /// <summary>The values compared, separated by "|".</summary>
        public string Value { get; }

        public eOperatorType OperatorType { get; }

        public eOperationType OperationType { get; }
    }
}
