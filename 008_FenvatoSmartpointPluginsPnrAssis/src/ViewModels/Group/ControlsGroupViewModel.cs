/*
 * Wraps an account-activity group for binding. The constructor copies the group's label and column
 * order, turns each group control into a view model through ControlHelper, and wraps the group's
 * visibility settings. Each setter raises a property-change notification so bound views refresh.
 * Derived groups reach specific children through the protected controls and group fields and
 * through the suffix lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group
{
    public class ControlsGroupViewModel : ViewModelBase
    {
        private int columnOrder;

        protected List<ControlViewModelBase> controls;

        protected AccountActivityGroup group;

        private GroupVisibilityViewModel groupVisibilityViewModel;

        private string label;

        private bool isMandatory;

        private bool isVisible;

        public ControlsGroupViewModel(AccountActivityGroup group)
        {
            this.group = group;

            // The label and column order are copied only here. Assigning Group later does not
            // refresh them or Controls, so they keep describing the group passed to the
            // constructor.
            this.label = this.group.Label;

            this.columnOrder = this.group.ColumnOrder;

            // The list is built in group order. Derived constructors run after this, so they can
            // read controls right away.
            this.Controls = this.group.Controls.Select(ControlHelper.GetViewModel).ToList();

            this.groupVisibilityViewModel = new GroupVisibilityViewModel(this.group.GroupVisibility);

            // A new group starts visible whatever its definition says, and isMandatory stays false
            // until it is set.
            this.isVisible = true;
        }

        /// <summary>
        /// This is a plain auto-property, so changing it raises no notification.
        /// </summary>
        public bool IsInherit { get; set; }

        public List<ControlViewModelBase> Controls
        {
            get
            {
                return this.controls;
            }

            set
            {
                this.controls = value;
                this.OnPropertyChanged("Controls");
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                this.isVisible = value;
                this.OnPropertyChanged("IsVisible");
            }
        }

        public bool IsMandatory
        {
            get
            {
                return this.isMandatory;
            }

            set
            {
                this.isMandatory = value;
                this.OnPropertyChanged("IsMandatory");
            }
        }

        public string Label
        {
            get
            {
                // Only the returned text is upper-cased with the invariant culture. The stored
                // label keeps its casing, and a null label stays null.
                return this.label?.ToUpperInvariant();
            }

            set
            {
                this.label = value;
                this.OnPropertyChanged("Label");
            }
        }

        public int ColumnOrder
        {
            get
            {
                return this.columnOrder;
            }

            set
            {
                this.columnOrder = value;
                this.OnPropertyChanged("ColumnOrder");
            }
        }

        public AccountActivityGroup Group
        {
            get
            {
                return this.group;
            }

            set
            {
                this.group = value;
                this.OnPropertyChanged("AccountActivityGroup");
            }
        }

        public GroupVisibilityViewModel GroupVisibilityViewModel
        {
            get
            {
                return this.groupVisibilityViewModel;
            }

            set
            {
                this.groupVisibilityViewModel = value;
                this.OnPropertyChanged("GroupVisibilityViewModel");
            }
        }

        /// <summary>
        /// Matches children by a case-insensitive suffix of UniqueName. It returns null when no
        /// child matches, and throws when two or more do, so a short suffix can clash with several
        /// names.
        /// </summary>
        protected ControlViewModelBase GetChildByUniqueNameEnding(string uniqueName)
        {
            return this.Controls.SingleOrDefault(_ => _.UniqueName.EndsWith(uniqueName, System.StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
