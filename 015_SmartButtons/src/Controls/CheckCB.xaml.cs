/*
 * A user control that acts as its own binding source and holds two string collections as
 * dependency properties: the offered items and the chosen items. Callers fill them with AddItem
 * and AddSelectedItems_P and read them back as semicolon-joined strings. A third dependency
 * property holds a width value for the view.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for CheckCB.xaml
    /// </summary>
    public partial class CheckCB : UserControl
    {
        public CheckCB()
        {
            // Makes the control its own binding source, so bindings inside it resolve against
            // these properties.
            DataContext = this;
            InitializeComponent();

            // The registrations give no default value, so both collections would be null without
            // these lines, and the add methods would throw.
            Items_P = new ObservableCollection<string>();
            SelectedItems_P = new ObservableCollection<string>();
        }

        #region Dependency Properties
        //dependency property for the selected items
        public static readonly DependencyProperty _selectedItems_P =
            DependencyProperty.Register("SelectedItems_P", typeof(ObservableCollection<string>),
                typeof(CheckCB));
        private ObservableCollection<string> SelectedItems_P
        {
            get { return (ObservableCollection<string>)GetValue(_selectedItems_P); }
            set { SetValue(_selectedItems_P, value); }
        }

        //dependency property for the items
        public static readonly DependencyProperty _items_P =
            DependencyProperty.Register("Items_P", typeof(ObservableCollection<string>),
                typeof(CheckCB));
        private ObservableCollection<string> Items_P
        {
            get { return (ObservableCollection<string>)GetValue(_items_P); }
            set { SetValue(_items_P, value); }
        }

        public static readonly DependencyProperty _maxWidth_P =
            DependencyProperty.Register("MaxWidth_P", typeof(double),
                typeof(CheckCB));
        public double MaxWidth_P
        {
            get { return (double)GetValue(_maxWidth_P); }
            set { SetValue(_maxWidth_P, value); }
        }
        #endregion

        #region Public Methods

        public void AddSelectedItems_P(string newSelectedItem)
        {
            SelectedItems_P.Add(newSelectedItem);
        }

        public string GetSelectedItems()
        {
            // Example: selected items "a" and "b" give "a;b", and an empty collection gives an
            // empty string.
            return string.Join(";", SelectedItems_P);
        }
        public string GetAllItems()
        {
            return string.Join(";", Items_P);
        }

        public void AddItem(string newItem)
        {
            Items_P.Add(newItem);
        }
        #endregion
    }
}
