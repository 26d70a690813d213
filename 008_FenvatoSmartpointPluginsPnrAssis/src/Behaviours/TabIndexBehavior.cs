/*
 * Assigns TabIndex values so tabbing follows the on-screen layout of a form's groups. Each time
 * the hosting UserControl's layout updates, it collects GroupViewBase descendants, orders them
 * with the configured GroupViewSortingType, and numbers each group's visible input controls in
 * blocks of 100. GroupViewSortingType is a strategy with one shared instance per bool: true is
 * LeftRight, ordering groups by position; false is TopDown, keeping their grouped order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.CommonLibrary.Controls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.CustomControls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours
{
    internal class TabIndexBehavior : System.Windows.Interactivity.Behavior<UserControl>
    {
        /// <summary>
        /// Defaults to LeftRight, so a behaviour declared without this property orders groups by
        /// position.
        /// </summary>
        public static readonly DependencyProperty GroupViewSortingTypeProperty = DependencyProperty.Register(
            nameof(GroupViewSortingType),
            typeof(GroupViewSortingType),
            typeof(TabIndexBehavior),
            new PropertyMetadata(GroupViewSortingType.LeftRight)
        );

        public GroupViewSortingType GroupViewSortingType
        {
            get { return (GroupViewSortingType) GetValue(GroupViewSortingTypeProperty); }
            set { SetValue(GroupViewSortingTypeProperty, value); }
        }


        protected override void OnAttached()
        {
            base.OnAttached();
            // LayoutUpdated fires after every layout pass, so numbering is redone whenever groups
            // appear, move or change visibility.
            this.AssociatedObject.LayoutUpdated += this.UpdateTabIndex;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.LayoutUpdated -= this.UpdateTabIndex;
        }

        private void UpdateTabIndex(object sender, EventArgs e)
        {
            var id = this.AssociatedObject;
            var groups = id.Descendants()
                .OfType<GroupViewBase>();
            var sortedGroups = GroupViewSortingType.Sort(id, groups);
            // The first group's controls get 100, 101, 102…, the second's 200, 201…. Blocks stay
            // apart only while a group has at most 100 matching controls; a 101st control in the
            // first group would get 200.
            var tabstop = 100;
            foreach (GroupViewBase group in sortedGroups)
            {
                // Only these input types are numbered; labels, buttons and other elements keep
                // whatever TabIndex they had.
                var controls = group.Descendants().OfType<UIElement>()
                .Where(c => c.Visibility == Visibility.Visible &&
                    (c is RadWatermarkTextBox ||
                        c is RadMaskedTextInput ||
                        c is ComboBox ||
                        c is CheckBox ||
                        c is RadComboBox ||
                        c is SmartRadDatePicker ||
                        c is RadioButton ||
                        c is ListBox));

                var step = 0;
                foreach (Control control in controls.OfType<Control>())
                {
                    control.TabIndex = tabstop + step;
                    step++;
                }
                tabstop += 100;
            }
        }
    }

    public abstract class GroupViewSortingType
    {
        /// <summary>
        /// Both bool keys are present, so Parse always finds an entry and TryParse returns true for
        /// either value.
        /// </summary>
        private static IDictionary<bool, GroupViewSortingType> mappings =
            new Dictionary<bool, GroupViewSortingType>()
            {
                { true, new LeftRightSortingType(true) },
                { false, new TopDownSortingType(false) }
            };

        public bool Value { get; protected set; }

        public static GroupViewSortingType TopDown
        {
            get { return Parse(false); }
        }

        public static GroupViewSortingType LeftRight
        {
            get { return Parse(true); }
        }

        public abstract IEnumerable<GroupViewBase> Sort(UserControl referenceControl, IEnumerable<GroupViewBase> controls);

        public static GroupViewSortingType Parse(bool value)
        {
            return mappings[value];
        }

        public static bool TryParse(bool value, out GroupViewSortingType strategy)
        {
            strategy = null;

            if (mappings.ContainsKey(value))
            {
                strategy = Parse(value);
            }

            return strategy != null;
        }

        protected GroupViewSortingType()
        {
        }

        /// <summary>
        /// Keys each group by its corner point translated into ancestor coordinates. Groups without
        /// a ControlsGroupViewModel DataContext are dropped, so they get no TabIndex. GroupBy on
        /// ColumnOrder clusters groups of one column in first-appearance order before SelectMany
        /// flattens them.
        /// </summary>
        protected ILookup<Point, GroupViewBase> CreateLookupForControls(UserControl ancestor, IEnumerable<GroupViewBase> groups)
        {
            var gsets = groups.Where(x => x.DataContext is ControlsGroupViewModel)
                .GroupBy(x => ((ControlsGroupViewModel)x.DataContext).ColumnOrder);

            if (ancestor != null)
            {
                // ToLookup runs eagerly, so yOffset grows once per group, shifting each sampled
                // point down by the bottom borders of earlier groups' controls. Example: borders 1
                // and 2 in the first group put it at (0,0) and the next at (0,3).
                var yOffset = 0d;

                return gsets.SelectMany(g => g)
                    .ToLookup(group => 
            {
                var startingPoint = group.TranslatePoint(new Point(0, yOffset), ancestor);
                yOffset += group.Descendants().OfType<Control>().Sum(c => c.BorderThickness.Bottom);
                return startingPoint;
            });
            }

            return Enumerable.Empty<GroupViewBase>()
                .ToLookup(x => new Point());
        }

        private class TopDownSortingType : GroupViewSortingType
        {
            public TopDownSortingType(bool value)
            {
                Value = value;
            }

            /// <summary>
            /// Ignores positions and returns groups in lookup key order, which is the ColumnOrder
            /// clustering.
            /// </summary>
            public override IEnumerable<GroupViewBase> Sort(UserControl referenceControl, IEnumerable<GroupViewBase> groups)
            {
                return CreateLookupForControls(referenceControl, groups)
                    .SelectMany(x => x);
            }
        }

        private class LeftRightSortingType : GroupViewSortingType
        {
            public LeftRightSortingType(bool value)
            {
                Value = value;
            }

            public override IEnumerable<GroupViewBase> Sort(UserControl referenceControl, IEnumerable<GroupViewBase> groups)
            {
                // Rows run top to bottom, left to right within a row: points (300,0), (0,0),
                // (0,50) come out as (0,0), (300,0), (0,50).
                return CreateLookupForControls(referenceControl, groups).OrderBy(item => item.Key.Y).ThenBy(item => item.Key.X)
                    .SelectMany(x => x);
            }
        }
    }
}
