/*
 * Backs the dialog that edits the when-conditions of one field behaviour. The constructor adds a
 * first condition when the list is empty. It also subscribes to the static delete event of the
 * condition view models, and Dispose removes that subscription again. The delete handler drops the
 * condition whose id matches. Condition rows are rebuilt from FieldBehaviour.Conditions on every
 * read of WhenConditions, so each change to the list is followed by a change notice for that
 * property. Submit and delete both end by setting the dialog result of the window named
 * SBDynamicFieldsWindow.
 */
using SmartButtons.Classes;
using SmartButtons.Models.DynamicWindow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.ViewModels
{
    public class DynamicFieldConfigurationVm : INotifyPropertyChanged, IDisposable
    {
        private FieldBehaviour _fieldBehaviour;
        private bool _disposed;

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand AddWhenCondition { get; set; }
        public ICommand SubmitButtonCommand { get; set; }
        public ICommand DeleteButtonCommand { get; set; }
        public DynamicFieldConfigurationVm(FieldBehaviour fieldBehaviour, List<WhenConditionFieldAndVariableTemplate> fieldsAndVariables)
        {
            FieldBehaviour = fieldBehaviour;
            FieldsAndVariables = fieldsAndVariables;

            AddWhenCondition = new RelayCommand(ExecuteAddWhenCondition);
            SubmitButtonCommand = new RelayCommand(ExecuteSubmitButtonCommand);
            DeleteButtonCommand = new RelayCommand(ExecuteDeleteButtonCommand);

            // The event is static, so every undisposed instance receives the ids of every deleted
            // row. Dispose must run to remove this handler.
            DynamicFieldsWhenConditionVm.OnDeleteRequested += DynamicFieldsWhenConditionVM_OnDeleteRequested;

            // Adds condition number 1 with the Blank operator, the same values
            // ExecuteAddWhenCondition uses for an empty list.
            if (FieldBehaviour.Conditions.Count == 0)
            {
                var whenCondition = new WhenCondition
                {
                    ConditionOperator = ConditionOperatorType.Blank,
                    ConditionNumber = 1
                };
                FieldBehaviour.Conditions.Add(whenCondition);
                RaisePropertyChanged("WhenConditions");
            }
        }

        private void DynamicFieldsWhenConditionVM_OnDeleteRequested(string key)
        {
            FieldBehaviour.Conditions.Remove(FieldBehaviour.Conditions.FirstOrDefault(c => string.Equals(c.UniqueId, key)));
            RaisePropertyChanged("WhenConditions");
        }

        public FieldBehaviour FieldBehaviour
        {
            get
            {
                // When no behaviour was set, each read returns a new empty FieldBehaviour rather
                // than a stored one.
                return _fieldBehaviour ?? new FieldBehaviour();
            }
            set
            {
                _fieldBehaviour = value;
                RaisePropertyChanged("FieldBehaviour");
            }
        }

        public List<WhenConditionFieldAndVariableTemplate> FieldsAndVariables { get; set; }

        public string FieldItemText
        {
            get
            {
                // A null name makes the comparison null rather than false, so only the type is
                // shown. The same happens for a name starting with SBAuto_. Example: name Pax of
                // type Text shows "Pax (Text)".
                return FieldBehaviour.FieldName?.StartsWith("SBAuto_") == false 
                    ? $"{FieldBehaviour.FieldName} ({FieldBehaviour.FieldType})"
                    : FieldBehaviour.FieldType.ToString();
            }
        }

        public string SelectedAction
        {
            get
            {
                return FieldBehaviour.Action.ToString();
            }
            set
            {
                // A string that is not a FieldBehaviourAction name leaves the action unchanged.
                if (Enum.TryParse(value, out FieldBehaviourAction parsedValue))
                {
                    FieldBehaviour.Action = parsedValue;
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<DynamicFieldsWhenConditionVm> WhenConditions
        {
            // Each row is told whether more than one condition exists, and the row exposes that as
            // HasMoreThanOneRecord.
            get => new System.Collections.ObjectModel.ObservableCollection<DynamicFieldsWhenConditionVm>(FieldBehaviour.Conditions.Select(c =>
                new DynamicFieldsWhenConditionVm(c, FieldsAndVariables, FieldBehaviour.Conditions.Count > 1)));
        }

        public List<string> GetActionsList => DynamicFieldsHelper.GetActionsList();

        #region Commands
        public void ExecuteAddWhenCondition(object obj)
        {
            var whenCondition = new WhenCondition
            {
                ConditionOperator = FieldBehaviour.Conditions.Count == 0 ? ConditionOperatorType.Blank : ConditionOperatorType.And,
                ConditionNumber = FieldBehaviour.Conditions.Count == 0 ? 1 : FieldBehaviour.Conditions.Max(c => c.ConditionNumber) + 1
            };
            FieldBehaviour.Conditions.Add(whenCondition);
            RaisePropertyChanged("WhenConditions");
        }

        public void ExecuteSubmitButtonCommand(object obj)
        {
            // Every condition must have a field name. One blank row blocks submission, and the
            // window stays open.
            if (FieldBehaviour.Conditions.Any(c => string.IsNullOrEmpty(c.FieldName)))
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons message",
                    new List<string>
                    {
                        "Field name must be specified."
                    }, System.Windows.MessageBoxImage.Exclamation);
                return;
            }


            for (int i = 0; i < System.Windows.Application.Current.Windows.Count; i++)
            {
                if (string.Equals(System.Windows.Application.Current.Windows[i]?.Name, "SBDynamicFieldsWindow"))
                {
                    // Setting DialogResult on a WPF window shown as a dialog closes it. Only the
                    // first window with that name is used.
                    System.Windows.Application.Current.Windows[i].DialogResult = true;
                    return;
                }
            }
        }

        public void ExecuteDeleteButtonCommand(object obj)
        {
            // The conditions are cleared before the window closes, so the behaviour comes back
            // with no conditions.
            FieldBehaviour.Conditions.Clear();

            for (int i = 0; i < System.Windows.Application.Current.Windows.Count; i++)
            {
                if (string.Equals(System.Windows.Application.Current.Windows[i]?.Name, "SBDynamicFieldsWindow"))
                {
                    System.Windows.Application.Current.Windows[i].DialogResult = true;
                    return;
                }
            }
        }
        #endregion

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                DynamicFieldsWhenConditionVm.OnDeleteRequested -= DynamicFieldsWhenConditionVM_OnDeleteRequested;
            }

            _disposed = true;
        }
    }
}
