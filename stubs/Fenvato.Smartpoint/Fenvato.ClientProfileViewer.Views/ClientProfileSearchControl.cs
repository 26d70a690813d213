// Stand-in for the host's client profile search control (WPF): search, the tree of companies and persons, the
// preview, the optional lines, the extra buttons and the move button, on a ClientProfileSearchControlViewModel.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fenvato.ClientProfileViewer.Models;
using Fenvato.ClientProfileViewer.ViewModels;

namespace Fenvato.ClientProfileViewer.Views
{
    public class ClientProfileSearchControl : UserControl
    {
        public ClientProfileSearchControl()
        {
            var panel = new StackPanel();
            var search = new Button { Content = "Search" };
            search.Click += (s, e) => (DataContext as ClientProfileSearchControlViewModel)?.RefreshProfilesTree();
            var tree = new TreeView { MinHeight = 200, MinWidth = 300 };
            tree.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("BARClientFiles"));
            tree.ItemTemplate = new HierarchicalDataTemplate(typeof(Company)) { ItemsSource = new Binding("PersonCollection") };
            tree.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler((s, e) =>
                (DataContext as ClientProfileSearchControlViewModel)?.Expand((e.OriginalSource as TreeViewItem)?.DataContext as Company)));
            tree.SelectedItemChanged += (s, e) =>
            {
                if (DataContext is ClientProfileSearchControlViewModel viewModel)
                {
                    viewModel.SelectedTreeItem = e.NewValue;
                }
            };
            var buttons = new ItemsControl();
            buttons.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("AdditionalButtonsList"));
            var move = new Button { Content = "Move" };
            move.SetBinding(Button.CommandProperty, new Binding("MoveClientProfileClick"));
            move.SetBinding(Button.CommandParameterProperty, new Binding("SelectedTreeItem"));
            panel.Children.Add(search);
            panel.Children.Add(tree);
            var optionals = new DataGrid();
            optionals.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("OptionalClientFiles"));
            panel.Children.Add(optionals);
            panel.Children.Add(buttons);
            panel.Children.Add(move);
            Content = panel;
            Resources.Add(new DataTemplateKey(typeof(ClientProfileButton)), ButtonTemplate());
        }

        private static DataTemplate ButtonTemplate()
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetBinding(ContentControl.ContentProperty, new Binding("ButtonName"));
            button.AddHandler(Button.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                var model = (ClientProfileButton)((Button)s).DataContext;
                model.ButtonActionFunc?.Invoke(model.ButtonCommandParameter);
            }));
            return new DataTemplate(typeof(ClientProfileButton)) { VisualTree = button };
        }
    }
}
