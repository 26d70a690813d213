/*
 * Base UserControl for form groups that show, hide or disable themselves from a rule in
 * GroupVisibilityViewModel. When the rule is assigned, a fixed overridden visibility wins
 * outright. Otherwise the control the rule depends on is found by unique name in the enclosing
 * form's view model. The group subscribes to that control's Value or Description and evaluates the
 * rule at once. After that, every change re-runs SetVisibility, which compares the text against
 * the rule's "|"-separated values.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.CustomControls
{
    public class GroupViewBase : UserControl
    {
        /// <summary>
        /// Compared case-sensitively against the rule's Field: only exactly "DESC" tracks
        /// Description, and any other field tracks Value.
        /// </summary>
        private const string Desc = "DESC";
        private const string VALUES_SEPARATOR = "|";

        public GroupVisibilityViewModel GroupVisibility
        {
            get { return (GroupVisibilityViewModel) GetValue(GroupVisibilityProperty); }
            set { SetValue(GroupVisibilityProperty, value); }
        }

        public static readonly DependencyProperty GroupVisibilityProperty =
            DependencyProperty.Register("GroupVisibility", typeof (GroupVisibilityViewModel), typeof (GroupViewBase),
                new PropertyMetadata(null, PropertyChangedCallback));

        /// <summary>
        /// A null rule returns early and leaves the current visibility unchanged.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var groupViewBase = (GroupViewBase) dependencyObject;
            var viewModel = dependencyPropertyChangedEventArgs.NewValue as GroupVisibilityViewModel;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.OverridenVisibility.HasValue)
            {
                groupViewBase.Visibility = viewModel.OverridenVisibility.Value;
                return;
            }

            if (string.IsNullOrEmpty(viewModel.DependantControl))
            {
                return;
            }

            // Single requires exactly one DynamicFormView among the ancestors. The lookup ignores
            // case, and SingleOrDefault throws if two controls share the name.
            ControlViewModelBase controlViewModel =
                ((DynamicFormViewModel)groupViewBase.Ancestors<DynamicFormView>().Single().DataContext)
                    .GroupViewModels
                    .SelectMany(g => g.Controls)
                    .Where(c => c.UniqueName.Equals(viewModel.DependantControl, StringComparison.InvariantCultureIgnoreCase))
                    .SingleOrDefault();

                if (controlViewModel == null)
                {
                    return;
                }

                if (viewModel.Field.Equals(Desc))
                {

                    controlViewModel.PropertyChanged += groupViewBase.DescriptionChanged;
                    groupViewBase.SetVisibility(controlViewModel.Description);
                }
                else
                {
                    controlViewModel.PropertyChanged += groupViewBase.ValueChanged;
                    groupViewBase.SetVisibility(controlViewModel.Value);
                }
            }

        private void ValueChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var control = (ControlViewModelBase) sender;

            if (propertyChangedEventArgs.PropertyName.Equals("Value", StringComparison.InvariantCultureIgnoreCase))
            {
                SetVisibility(control.Value);
            }
        }

        private void DescriptionChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var control = (ControlViewModelBase) sender;

            if (propertyChangedEventArgs.PropertyName.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
            {
                SetVisibility(control.Description);
            }
        }

        /// <summary>
        /// Positive operators (Contains, StartsWith, EndsWith, Is) start at false and OR together
        /// over the values, so any single match is enough. IsNot and DoesNotContains start at true
        /// and AND over the values, so every value must fail to match. Values "A|B" with Is and
        /// text "b" matches. With IsNot, text "C" matches and text "a" does not. An empty or null
        /// Values splits into one empty string: Contains and StartsWith then match any text, and Is
        /// matches only empty text. An operator not handled here leaves the flag false.
        /// </summary>
        private void SetVisibility(string text)
        {
            var hasAnyValueMatching = false;
            var values = GroupVisibility.Value.EmptyIfNull();
            text = text.EmptyIfNull();

            if (GroupVisibility.OperatorType.Equals(eOperatorType.IsNot) ||
                GroupVisibility.OperatorType.Equals(eOperatorType.DoesNotContains))
            {
                hasAnyValueMatching = true;
            }

            foreach (var desiredValue in values.Split(new[] {VALUES_SEPARATOR}, StringSplitOptions.None))
            {
                switch (GroupVisibility.OperatorType)
                {
                    case eOperatorType.Contains:
                        hasAnyValueMatching |= text.IndexOf(desiredValue, StringComparison.InvariantCultureIgnoreCase) >= 0;
                        break;
                    case eOperatorType.StartsWith:
                        hasAnyValueMatching |= text.StartsWith(desiredValue, StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case eOperatorType.EndsWith:
                        hasAnyValueMatching |= text.EndsWith(desiredValue, StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case eOperatorType.Is:
                        hasAnyValueMatching |= text.Equals(desiredValue, StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case eOperatorType.IsNot:
                        hasAnyValueMatching &= !text.Equals(desiredValue, StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case eOperatorType.DoesNotContains:
                        hasAnyValueMatching &= text.IndexOf(desiredValue, StringComparison.InvariantCultureIgnoreCase) == -1;
                        break;
                }
            }

            // The group is reset to visible and enabled before the operation is applied. A group
            // that was hidden earlier therefore comes back once the rule matches again.
            Visibility = Visibility.Visible;
            IsEnabled = true;
            GroupVisibility.IsVisibleDynamically = true;

            if (!hasAnyValueMatching)
            {
                // Disabled keeps the layout but blocks input. Erase hides the group while keeping
                // its space, and Collapsed removes the space too. Any other operation type leaves
                // the group visible and enabled, even without a match.
                switch (GroupVisibility.OperationType)
                {
                    case eOperationType.Disabled:
                        IsEnabled = false;
                        GroupVisibility.IsVisibleDynamically = false;
                        break;
                    case eOperationType.Erase:
                        Visibility = Visibility.Hidden;
                        GroupVisibility.IsVisibleDynamically = false;
                        break;
                    case eOperationType.Collapsed:
                        Visibility = Visibility.Collapsed;
                        GroupVisibility.IsVisibleDynamically = false;
                        break;
                }
            }
        }
    }
}
