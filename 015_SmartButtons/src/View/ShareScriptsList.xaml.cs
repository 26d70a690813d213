/*
 * A WPF control that lists shared scripts from a bound collection and lets the user sort and
 * filter them. It is its own DataContext, so its XAML binds straight to these properties. Setting
 * ScriptsItemsSource to a non-empty collection re-applies the current sort. Changing the sort
 * option or direction re-sorts the items control's collection view. Changing SearchText installs a
 * filter on that same view and updates the no-records label.
 */
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtonsCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvato.MvvmHelper;
using RelayCommand = SmartButtons.Classes.RelayCommand;

namespace SmartButtons.View
{
    /// <summary>
    /// Interaction logic for ShareScriptsList.xaml
    /// </summary>
    public partial class ShareScriptsList : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Sorting starts by script name; _selectedSortOrder starts at the enum's default value,
        /// Ascending.
        /// </summary>
        private SortOption _selectedSortOption = SortOption.Alphabetically;

        /// <summary>
        /// Sorting and filtering act on the items control's own view, not on the bound source
        /// collection.
        /// </summary>
        public ICollectionView CollectionView => ListOfSharedScriptItemsControl.Items;
        public ICommand ResetSearchCommand { get; set; }

        private Visibility _notRecordsFoundLabelVisibility = Visibility.Collapsed;

        public Visibility NotRecordsFoundLabelVisibility
        {
            get => _notRecordsFoundLabelVisibility;
            set
            {
                // Notifies only when the value actually changes.
                if (_notRecordsFoundLabelVisibility == value) return;

                _notRecordsFoundLabelVisibility = value;
                OnPropertyChanged();
            }
        }

        private string _searchText;

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Refilters on every set, even when the text has not changed, and notifies
                // afterwards.
                _searchText = value;
                Filtrate();
                OnPropertyChanged();
            }
        }

        private ListSortDirection _selectedSortOrder;

        public SortOption SelectedSortOption
        {
            get => _selectedSortOption;
            set
            {
                // Re-sorts at once but raises no PropertyChanged.
                _selectedSortOption = value;
                SortList();
            }
        }

        public ListSortDirection SelectedSortOrder
        {
            get => _selectedSortOrder;
            set
            {
                _selectedSortOrder = value;
                SortList();
            }
        }

        /// <summary>
        /// Keys are the labels shown to the user, and a new dictionary is built on each access.
        /// </summary>
        public IDictionary<string, SortOption> SortOptions => new Dictionary<string, SortOption>
        {
            { "Priority", SortOption.Priority },
            { "Script name", SortOption.Alphabetically },
            { "Date added", SortOption.Date }
        };

        public IDictionary<string, ListSortDirection> SortDirections => new Dictionary<string, ListSortDirection>
        {
            { "Ascending", ListSortDirection.Ascending },
            { "Descending", ListSortDirection.Descending }
        };
        #endregion

        #region Constructor

        public ShareScriptsList()
        {
            InitializeComponent();
            // Lets the XAML bind to this control's own properties.
            DataContext = this;
            ResetSearchCommand = new RelayCommand(ResetSearchCommandExecuted);
        }
        #endregion

        private void SortList()
        {
            // Returns without sorting when the view is not available.
            if (CollectionView == null) return;

            switch (_selectedSortOption)
            {
                case SortOption.Alphabetically:
                    ApplySort(CollectionView, "ScriptName");
                    return;
                case SortOption.Priority:
                    ApplySort(CollectionView, "Priority");
                    return;
                case SortOption.Date:
                    ApplySort(CollectionView, "Timestamp");
                    return;
                default:
                    // Any SortOption value not handled above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ApplySort(ICollectionView view, string propertyName)
        {
            var orderDirection = _selectedSortOrder;
            // Clearing first keeps a single sort key, so switching from Priority to Date replaces
            // the key rather than adding a second one.
            view.SortDescriptions.Clear();
            if (!string.IsNullOrEmpty(propertyName))
            {
                view.SortDescriptions.Add(new SortDescription(propertyName, orderDirection));
            }
        }

        private void ResetSearchCommandExecuted(object obj)
        {
            // With an empty string, IndexOf returns 0 for every name, so every model passes the
            // filter.
            SearchText = string.Empty;
        }

        private void Filtrate()
        {
            if (CollectionView == null) return;

            CollectionView.Filter = o =>
            {
                // Items that are not ShareScriptModel are hidden.
                if (!(o is ShareScriptModel item)) return false;
                if (_searchText == null) return true;

                // Matches a case-insensitive substring in the name or the description; for
                // example, "rep" matches the name "Report".
                return item.ScriptName.IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) > -1 ||
                       item.Description.IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) > -1;
            };

            // Items.Count counts only the items that pass the filter, so the label shows when none
            // match.
            NotRecordsFoundLabelVisibility = ListOfSharedScriptItemsControl?.Items.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        public IEnumerable ScriptsItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ScriptsItemsSource", typeof(IEnumerable), typeof(ShareScriptsList), new UIPropertyMetadata(null,
            (o, e) =>
            {
                var elem = o as ShareScriptsList;
                if (elem == null) return;
                // A null or empty new collection leaves the sort as it is.
                if (e.NewValue is IEnumerable enumerable &&
                    !enumerable.IsNullOrEmpty())
                {
                    elem.SortList();
                }
            }));

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
