/*
 * View model for one selectable entry in a list of peer entries that share one ItemsSource
 * collection. Each entry gets a fresh Guid as its UniqueKey when it is created, and SelectCommand
 * uses that key to tell the entry apart from its siblings. In single-selection mode the command
 * first clears every sibling and then toggles this entry. It then runs the validation callback
 * passed to the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Fenvato.MvvmHelper;
using Fenvato.MvvmHelper.ViewModels;

namespace SmartButtons.ViewModels
{
    public class CheckListBoxVm : SimpleViewModelBase
    {
        private readonly Action _validateNowAction;
        private bool _isSelected;

        public bool IsSingleSelection { get; }

        public string ItemName { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public string UserDefinedKey { get; }

        public Guid UniqueKey { get; set; }

        public bool IsRadio { get; }

        public bool IsMandatory { get; }

        public ObservableCollection<CheckListBoxVm> ItemsSource { get; set; }

        public ICommand SelectCommand => new RelayCommand(SelectCommandExecuted);

        public CheckListBoxVm(bool isRadio, bool isMandatory, bool isSingleSelection, string userDefinedKey, Action validateNowAction)
        {
            _validateNowAction = validateNowAction;
            IsRadio = isRadio;
            IsMandatory = isMandatory;
            IsSingleSelection = isSingleSelection;
            UserDefinedKey = userDefinedKey;
            UniqueKey = Guid.NewGuid();
        }

        private void SelectCommandExecuted(object obj)
        {
            // Siblings are matched by UniqueKey rather than by reference. With no ItemsSource this
            // is null, and the null check below skips the loop.
            var clbVm = ItemsSource?.Where(a => a.UniqueKey != UniqueKey).ToArray();

            if (IsSingleSelection && ItemsSource != null)
            {
                foreach (var c in clbVm)
                {
                    c.IsSelected = false;
                }
            }

            // The toggle runs after the siblings are cleared. So in single-selection mode,
            // clicking the one selected entry leaves no entry selected.
            IsSelected = !_isSelected;

            _validateNowAction?.Invoke();
        }

        public override string ToString()
        {
            return $"{ItemName} -> {_isSelected}";
        }
    }
}
