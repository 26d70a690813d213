namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Telerik.Windows.Controls;

    using Fenvato.MvvmHelper.ViewModels;
    using Fenvato.Smartpoint.Enterprise.Model;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Extensions;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views;
    using Fenvato.SmartpointPro.Business;

    /// <summary>
    /// The DynamicFormViewModel class
    /// </summary>
    public class DynamicFormViewModel : ViewModelBase
    {
        /// <summary>
        /// The isDontShowAgainCheckBoxVisible
        /// </summary>
        private bool isDontShowAgainCheckBoxVisible;

        /// <summary>
        /// The buttons
        /// </summary>
        private List<ButtonViewModel> buttons;

        /// <summary>
        /// The groupViewModels
        /// </summary>
        private List<ControlsGroupViewModel> groupViewModels;

        /// <summary>
        /// The leftColumnGroups
        /// </summary>
        private List<ControlsGroupViewModel> leftColumnGroups;

        /// <summary>
        /// The rightColumnGroups
        /// </summary>
        private List<ControlsGroupViewModel> rightColumnGroups;

        /// <summary>
        /// The errorMessage
        /// </summary>
        private string errorMessage;

        /// <summary>
        /// The isEnabled
        /// </summary>
        private bool isEnabled = true;

        /// <summary>
        /// The tab sort strategy
        /// </summary>
        private GroupViewSortingType tabSortStrategy = GroupViewSortingType.LeftRight;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicFormViewModel"/> class.
        /// </summary>
        /// <param name="accountActivity">The account activity.</param>
        /// <param name="logoStream">The logo stream.</param>
        /// <param name="title">The title.</param>
        public DynamicFormViewModel(AccountActivity accountActivity, ImageSource logoStream, string title)
        {
            // Both lists are created before anything can fail, so GroupViewModels is never null
            // when SpliterVisibility or ValidateForm reads it.
            this.groupViewModels = new List<ControlsGroupViewModel>();
            this.buttons = new List<ButtonViewModel>();

            this.AccountActivity = accountActivity;
            if (this.AccountActivity != null)
            {
                // The strategy is parsed only when an activity is supplied; otherwise the
                // LeftRight default stays.
                this.TabSortStrategy = GroupViewSortingType.Parse(accountActivity.TabStyle);
            }
            
            // The title must not be null here, since ToUpper is called on it unconditionally.
            this.ActivityName = title.ToUpper();
            this.ImageSource = logoStream;
            // PopulateColumns returns early on a null activity, but the next line still
            // dereferences it, so a null activity is only tolerated up to this point.
            this.PopulateColumns(accountActivity);
            this.isDontShowAgainCheckBoxVisible = false;

            // Groups holds only this activity's own groups, while GroupViewModels also includes
            // the parent's groups merged in by PopulateColumns.
            this.Groups = accountActivity.AccountActivityGroup.ToList();
            // SetUpInherits must run after PopulateColumns, because it flags view models that
            // already exist in GroupViewModels.
            this.SetUpInherits();
        }

        /// <summary>
        /// Gets the account activity.
        /// </summary>
        /// <value>
        /// The account activity.
        /// </value>
        public AccountActivity AccountActivity { get; private set; }

        /// <summary>
        /// Gets the spliter visibility.
        /// </summary>
        /// <value>
        /// The spliter visibility.
        /// </value>
        public Visibility SpliterVisibility
        {
            get
            {
                // The splitter appears only when at least one group came from the parent activity;
                // with no groups at all it stays collapsed.
                if (!this.GroupViewModels.Any(g => g.IsInherit))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        /// <value>
        /// The image source.
        /// </value>
        public ImageSource ImageSource { get; set; }

        /// <summary>
        /// Gets or sets the divider visibility.
        /// </summary>
        /// <value>
        /// The divider visibility.
        /// </value>
        public Visibility DividerVisibility { get; set; }

        /// <summary>
        /// Gets or sets the left column groups.
        /// </summary>
        /// <value>
        /// The left column groups.
        /// </value>
        public List<ControlsGroupViewModel> LeftColumnGroups
        {
            get
            {
                return this.leftColumnGroups;
            }

            set
            {
                this.leftColumnGroups = value;
                this.OnPropertyChanged("LeftColumnGroups");
            }
        }

        /// <summary>
        /// Gets or sets the groups.
        /// </summary>
        /// <value>
        /// The groups.
        /// </value>
        public List<AccountActivityGroup> Groups { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }

            set
            {
                this.errorMessage = value;
                this.OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// Gets or sets the right column groups.
        /// </summary>
        /// <value>
        /// The right column groups.
        /// </value>
        public List<ControlsGroupViewModel> RightColumnGroups
        {
            get
            {
                return this.rightColumnGroups;
            }

            set
            {
                this.rightColumnGroups = value;
                this.OnPropertyChanged("RightColumnGroups");
            }
        }

        /// <summary>
        /// Gets or sets the group view models.
        /// </summary>
        /// <value>
        /// The group view models.
        /// </value>
        public List<ControlsGroupViewModel> GroupViewModels
        {
            get
            {
                return this.groupViewModels;
            }

            set
            {
                this.groupViewModels = value;
                this.OnPropertyChanged("GroupViewModels");
            }
        }
        
        /// <summary>
        /// Gets or sets the buttons.
        /// </summary>
        /// <value>
        /// The buttons.
        /// </value>
        public List<ButtonViewModel> Buttons
        {
            get
            {
                return this.buttons;
            }

            set
            {
                this.buttons = value;
                this.OnPropertyChanged("Buttons");
            }
        }

        /// <summary>
        /// Gets or sets the name of the activity.
        /// </summary>
        /// <value>
        /// The name of the activity.
        /// </value>
        public string ActivityName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dont show again check box visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is dont show again check box visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsDontShowAgainCheckBoxVisible
        {
            get
            {
                return this.isDontShowAgainCheckBoxVisible;
            }

            set
            {
                this.isDontShowAgainCheckBoxVisible = value;
                this.OnPropertyChanged("IsDontShowAgainCheckBoxVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                // The notification fires only on an actual change, so setting the same value twice
                // raises no PropertyChanged.
                if (!this.IsEnabled.Equals(value))
                {
                    this.isEnabled = value;
                    this.OnPropertyChanged(nameof(this.IsEnabled));
                }
            }
        }

        /// <summary>
        /// Gets or sets the tab sort strategy.
        /// </summary>
        /// <value>
        /// The tab sort strategy.
        /// </value>
        public GroupViewSortingType TabSortStrategy
        {
            get
            {
                return this.tabSortStrategy;
            }

            set
            {
                this.tabSortStrategy = value;
                this.OnPropertyChanged("TabSortStrategy");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is allow hide.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is allow hide; otherwise, <c>false</c>.
        /// </value>
        public virtual bool AllowHide
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets the form action manager.
        /// </summary>
        /// <value>
        /// The form action manager.
        /// </value>
        public IFormActionManager FormActionManager { get; set; }

        /// <summary>
        /// Validates the form.
        /// </summary>
        /// <returns>The Valid flag</returns>
        public virtual bool ValidateForm()
        {
            this.ErrorMessage = string.Empty;

            // The copy is reversed so the shared view model list itself keeps its order.
            List<ControlsGroupViewModel> groups = new List<ControlsGroupViewModel>(this.GroupViewModels);
            groups.Reverse();

            // Only groups visible both dynamically and by override are checked, and snapshot
            // groups are always skipped.
            if (groups.Where(g => g.GroupVisibilityViewModel.IsVisibleDynamically && g.GroupVisibilityViewModel.OverridenVisibility != Visibility.Collapsed && !(g is SnapshotViewModel))
                .SelectMany(c => c.Controls)
                .ToList()
                .Where(ct => ct.control.IsVisible && ct.Visibility == Visibility.Visible && ct.IsReadOnly == false && !ct.Validate().IsValid)
                .Any())
            {
                // One generic message is set for any number of invalid controls; the individual
                // results from Validate are not collected here.
                this.ErrorMessage = Fenvato.SmartpointPro.Utils.Properties.Resources.DefaultErrorMessage;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resets the form.
        /// </summary>
        public void ResetForm()
        {
            // The backing field is replaced directly, so no GroupViewModels change notification is
            // raised; PopulateColumns then rebuilds it and notifies only the column lists.
            this.groupViewModels = new List<ControlsGroupViewModel>();
            if (this.AccountActivity != null)
            {
                this.TabSortStrategy = GroupViewSortingType.Parse(this.AccountActivity.TabStyle);
            }

            this.PopulateColumns(this.AccountActivity);
            // The field is set without notification, so a bound check box is not told about this
            // reset.
            this.isDontShowAgainCheckBoxVisible = false;
            this.Groups = this.AccountActivity.AccountActivityGroup.ToList();
            this.SetUpInherits();
        }

        /// <summary>
        /// Called when [view loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        internal void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            // The host window must contain a Grid named "PART_Top_Window", or First throws;
            // FirstOrDefault means a missing Border gives null and the next line fails.
            Border bodyWrapper = ((FrameworkElement)sender).FindAncestor<Window>().ChildrenOfType<Grid>().First(x => x.Name.Equals("PART_Top_Window")).ChildrenOfType<Border>().FirstOrDefault();
            // Loaded can fire more than once, so an existing toggle with this name (compared
            // without case) stops a second one from being inserted.
            if (bodyWrapper.Child.ChildrenOfType<ToggleButtonView>().Any(x => x != null && !string.IsNullOrEmpty(x.Name) && x.Name.Equals("TogglePnrAssist", System.StringComparison.InvariantCultureIgnoreCase)))
            {
                return;
            }
            
            // The old content is saved before the child is replaced, because a UIElement can have
            // only one logical parent and is re-added below.
            UIElement bodyOldChild = bodyWrapper.Child;

            ToggleButtonView toogleButton = new ToggleButtonView
            {
                Name = "TogglePnrAssist",
                DataContext = new ToggleButtonViewModel { On = true, AllowHide = this.AllowHide },
                Padding = new Thickness(0, 0, 8, 0)
            };
            
            // The toggle is placed to the left of the original content in a horizontal panel that
            // replaces it.
            bodyWrapper.Child = new StackPanel();
            if (bodyWrapper.Child is StackPanel stackPanel)
            {
                stackPanel.Orientation = Orientation.Horizontal;
                stackPanel.Children?.Add(toogleButton);
                stackPanel.Children?.Add(bodyOldChild);
            }
        }

        /// <summary>
        /// Sets up inherits.
        /// </summary>
        private void SetUpInherits()
        {
            // Without a parent activity no group can be inherited, so nothing is flagged.
            if (!this.AccountActivity.ParentAccountActivityIdFky.HasValue)
            {
                return;
            }

            // A group is inherited when it belongs to the parent activity, matched by the parent's
            // id.
            foreach (ControlsGroupViewModel inheritedGroup in this.GroupViewModels.Where(g => g.Group.AccountActivityIdFky == this.AccountActivity.ParentAccountActivityIdFky.Value))
            {
                inheritedGroup.IsInherit = true;
            }
        }

        /// <summary>
        /// Populates the columns.
        /// </summary>
        /// <param name="account">The account.</param>
        private void PopulateColumns(AccountActivity account)
        {
            if (account == null)
            {
                return;
            }

            var mergedGroups = new List<AccountActivityGroup>();

            if (account.ParentAccountActivity != null)
            {
                // Parent groups are added first, each set sorted by column then row, so inherited
                // groups come before this activity's own groups in each column.
                mergedGroups.AddRange(account.ParentAccountActivity.AccountActivityGroup.OrderBy(c => c.ColumnOrder).ThenBy(c => c.RowOrder));
            }

            mergedGroups.AddRange(account.AccountActivityGroup.OrderBy(c => c.ColumnOrder).ThenBy(c => c.RowOrder));

            this.groupViewModels = new List<ControlsGroupViewModel>();

            // Session and stateful-context groups are left out of the form entirely.
            foreach (AccountActivityGroup accountActivityGroup in mergedGroups.Where(g => g.Type != Enterprise.Utilities.Enums.Designer.eGroupType.SessionGroup && g.Type != Enterprise.Utilities.Enums.Designer.eGroupType.StatefulContext))
            {
                if (accountActivityGroup.IsContextualGroup())
                {
                    object context = GroupHelper.GetGroupContext(accountActivityGroup);

                    // A contextual group whose context is a sequence gets one view model per
                    // element, e.g. a list of 3 entries gives 3 groups; an empty sequence gives
                    // none.
                    if (context != null && context is IEnumerable<object>)
                    {
                        foreach (object con in context as System.Collections.Generic.IEnumerable<object>)
                        {
                            this.groupViewModels.Add(new ContextualControlsGroupViewModel(accountActivityGroup, con));
                        }
                    }
                    else
                    {
                        // A single or null context still gives exactly one group view model.
                        this.groupViewModels.Add(new ContextualControlsGroupViewModel(accountActivityGroup, context));
                    }
                }
                else
                {
                    this.groupViewModels.Add(GroupHelper.GetGroupViewModel(accountActivityGroup));
                }
            }

            // Only columns 0 and 1 are laid out; groups with any other ColumnOrder stay in
            // GroupViewModels but are shown in neither column.
            this.LeftColumnGroups = this.groupViewModels.Where(CreateGroupConditionByColumn(0)).ToList();
            this.RightColumnGroups = this.groupViewModels.Where(CreateGroupConditionByColumn(1)).ToList();
        }

        /// <summary>
        /// Creates the group condition by column.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>The Func.</returns>
        private static Func<ControlsGroupViewModel, bool> CreateGroupConditionByColumn(int column)
        {
            // A group is shown in a column only if it has content: a control other than a radio
            // group, a contextual or ReceivedFrom type, or a radio group with items or an
            // auto-populate source.
            return vm => vm.ColumnOrder.Equals(column)
                      && (vm.Controls.Any(c => !(c is RadioGroupViewModel)) ||
                          vm.Group.IsContextualGroup() ||
                          vm.Group.Type == Enterprise.Utilities.Enums.Designer.eGroupType.ReceivedFrom ||
                          vm.Controls.Any(c => c is RadioGroupViewModel
                                               && (((RadioGroupViewModel)c).Items != null && ((RadioGroupViewModel)c).Items.Any()
                                                   || ((RadioGroupViewModel)c).control.AutoPopulateSource != null)));
        }
    }
}
