using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ControlViewModelBase = Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control.ControlViewModelBase;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Group
{
    /// <summary>
    /// For general control placement
    /// </summary>
    public class GroupGrid : Grid
    {
        /// <summary>
        /// Two equal star columns, so a control spanning both takes the full width and a pair
        /// splits it evenly.
        /// </summary>
        public GroupGrid()
        {
            // default column defition for group body
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
        }

        /// <summary>
        /// Any new list rebuilds every child and row; changing items inside the same list does not
        /// raise the callback.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource",
            typeof(List<ControlViewModelBase>),
            typeof(GroupGrid),
            new PropertyMetadata(
                null,
                PropertyChangedCallback));

        public List<ControlViewModelBase> ItemsSource
        {
            get { return (List<ControlViewModelBase>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The registered name differs from the CLR property name, so bindings by name resolve
        /// through the wrapper only.
        /// </summary>
        public static readonly DependencyProperty DataTemplateSelectorProperty = DependencyProperty.Register(
            "DataTemplateSelectorSelector",
            typeof(DataTemplateSelector),
            typeof(GroupGrid),
            new PropertyMetadata(null));

        public DataTemplateSelector DataTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(DataTemplateSelectorProperty); }
            set { SetValue(DataTemplateSelectorProperty, value); }
        }

        // Get the new rowOrder set
        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var mainpanel = dependencyObject as GroupGrid;

            if (mainpanel != null)
            {
                // Clearing first keeps old children and rows from stacking up when the list is
                // replaced or set to null.
                mainpanel.Children.Clear();
                mainpanel.RowDefinitions.Clear();
            }

            var items = args.NewValue as List<ControlViewModelBase>;

            if (items != null)
            {
                // the groupControl of RowOrder might not start at zero
                DataMigrationWorkaroundSetOrder(items);

                if (mainpanel is not null && mainpanel.DataContext is not null)
                {
                    Type type = mainpanel.DataContext.GetType();
                    if (typeof(TicketGroupViewModel).IsAssignableFrom(type)
                    || typeof(FormOfPaymentGroupViewModel).IsAssignableFrom(type)
                    || typeof(PassengerGroupViewModel).IsAssignableFrom(type)
                    || typeof(FiledFareGroupViewModel).IsAssignableFrom(type))
                    {
                        // Each column is compacted on its own, so a hidden control in one column
                        // never shifts the other.
                        ResetRowOrderBasedOnVisibility(items.Where(i => i.ColumnOrder == 0).ToList());
                        ResetRowOrderBasedOnVisibility(items.Where(i => i.ColumnOrder == 1).ToList());
                    }
                }

                // Starts at -1 so the first item at row 0 still adds a row definition.
                var highestRowOrder = -1;
                foreach (var item in items.OrderBy(c => c.RowOrder).ThenBy(c => c.ColumnOrder))
                {
                    DataTemplate dataTemplate = mainpanel?.DataTemplateSelector?.SelectTemplate(item, mainpanel);
                    if (dataTemplate is not null)
                    {
                        // Sealing freezes the shared template before content is loaded from it.
                        dataTemplate.Seal();
                        if (dataTemplate.LoadContent() is FrameworkElement frameworkElement)
                        {
                            mainpanel.Children.Add(frameworkElement);
                            // Set after adding, so bindings in the loaded content resolve against
                            // the item, not the grid's context.
                            frameworkElement.DataContext = item;

                            if (item != null)
                            {
                                var rowOrder = item.RowOrder;
                                var columnOrder = item.ColumnOrder;

                                // A left control with no right neighbour in its row spans both
                                // columns; for example rows 0 and 1 with only row 0 having a right
                                // control gives row 1 full width.
                                if (columnOrder == 0 && !items.Any(c => c.RowOrder == rowOrder && c.ColumnOrder == columnOrder + 1))
                                {
                                    frameworkElement.SetValue(Grid.ColumnSpanProperty, 2);
                                }

                                // One row is added per distinct row order seen in ascending order,
                                // which assumes rows have no gaps; a jump from row 0 to row 3 adds
                                // only two rows.
                                if (rowOrder > highestRowOrder)
                                {
                                    mainpanel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Star) });
                                    highestRowOrder = rowOrder;
                                }

                                frameworkElement.SetValue(Grid.ColumnProperty, columnOrder);
                                frameworkElement.SetValue(Grid.RowProperty, rowOrder);
                            }
                        }
                    }
                }
            }
        }

        // Logic is following to find each hidden viewModel by RowOrder and Decrement everything after
        private static void ResetRowOrderBasedOnVisibility(List<ControlViewModelBase> columnControls)
        {
            // Each hidden control pulls every later row up by one; a column with rows 0,1,2 and
            // row 1 hidden becomes 0,1,1 with the hidden one sharing a row.
            foreach (var control in columnControls.OrderBy(i => i.RowOrder))
            {
                if (!control.control.IsVisible)
                {
                    foreach (var controlViewModel in columnControls.Where(i => i.RowOrder > control.RowOrder))
                    {
                        controlViewModel.RowOrder -= 1;
                    }
                }
            }
        }

        // Let's assume the rowOrder start with the minimum entities RowOrder as the start
        // We will use this re-orderer for all the possible groups. This might be problematic all places where the group expect a certain rowOrder it will get a different value
        private static void DataMigrationWorkaroundSetOrder(List<ControlViewModelBase> items)
        {
            // Shifts each column so its lowest row is zero; for example rows 3,4,6 become 0,1,3.
            if (items.Any(c => c.ColumnOrder == 0))
            {
                if (items.Where(c => c.ColumnOrder == 0).Min(c => c.RowOrder) != 0)
                {
                    var minRowOrderForColumn0 = items.Where(c => c.ColumnOrder == 0).Min(c => c.RowOrder);
                    items.Where(c => c.ColumnOrder == 0).ToList().ForEach(i => i.RowOrder = i.RowOrder - minRowOrderForColumn0);
                }
            }

            // Worse case scenario some of the groups might have initialized a column but not the first one
            // decided to run this chuck to get the min 
            // And then do difference from existing RowOrder to reach the zero element

            if (items.Any(c => c.ColumnOrder == 1))
            {
                if (items.Where(c => c.ColumnOrder == 1).Min(c => c.RowOrder) != 0)
                {
                    var minRowOrderForColumn1 = items.Where(c => c.ColumnOrder == 1).Min(c => c.RowOrder);
                    items.Where(c => c.ColumnOrder == 1).ToList().ForEach(i => i.RowOrder = i.RowOrder - minRowOrderForColumn1);
                }
            }

            // Different groups have different controls.
            // Overlaps only make sense when there is something to be overlaped
            // However we encountered cases where controls in the same column end up with the same rowOrder
            if (items.Any(c => items.Any(c2 => !ReferenceEquals(c, c2) && c.RowOrder == c2.RowOrder && c.ColumnOrder == c2.ColumnOrder)))
            {
                var leftColumnItems = items.Where(c => c.ColumnOrder == 0).OrderBy(c => c.control.Id).ToList();
                for (var i = 0; i < leftColumnItems.Count(); i++)
                {
                    leftColumnItems[i].RowOrder = i;
                }

                var rightColumnItems = items.Where(c => c.ColumnOrder == 1).OrderBy(c => c.control.Id).ToList();
                for (var i = 0; i < rightColumnItems.Count(); i++)
                {
                    rightColumnItems[i].RowOrder = i;
                }
            }
        }
    }
}
