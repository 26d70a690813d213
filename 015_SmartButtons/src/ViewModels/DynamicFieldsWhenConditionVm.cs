/*
 * Wraps a single WhenCondition for one row of the conditions editor. It exposes the condition's
 * enum fields as strings, along with the lists of allowed values from DynamicFieldsHelper. Picking
 * a field copies its name and type into the condition. It then signals that the property and
 * operator lists, which depend on the type, have changed. The delete command raises a static event
 * carrying the condition's UniqueId, and the owning configuration view model handles that event.
 */
using SmartButtons.Classes;
using SmartButtons.Models.DynamicWindow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace SmartButtons.ViewModels
{
    public class DynamicFieldsWhenConditionVm : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand DeleteWhenConditionCommand { get; set; }

        public WhenCondition WhenCondition { get; set; }
        public List<WhenConditionFieldAndVariableTemplate > FieldsAndVariables { get; set; }

        public WhenConditionFieldAndVariableTemplate SelectedFieldAndVariable
        {
            // A field matches only when both its name and its type equal the condition's. Returns
            // null when no field matches.
            get => FieldsAndVariables.FirstOrDefault(s => string.Equals(s.FieldName, WhenCondition.FieldName) && s.FieldType == WhenCondition.FieldType);
            set
            {
                // A null selection is ignored and leaves the condition's field as it was.
                if (value == null)
                {
                    return;
                }
                WhenCondition.FieldName = value.FieldName;
                WhenCondition.FieldType = value.FieldType;
                RaisePropertyChanged("FieldProperties");
                RaisePropertyChanged("FieldOperators");
            }
        }

        /// <summary>
        /// Passes true only for the first condition (number 1 or below), so that row gets a
        /// different operator list.
        /// </summary>
        public List<string> ConditionOperators => DynamicFieldsHelper.GetConditionOperators(WhenCondition.ConditionNumber <= 1);

        public string SelectedConditionOperator
        {
            get
            {
                return WhenCondition.ConditionOperator.ToString();
            }
            set
            {
                if (Enum.TryParse(value, out ConditionOperatorType parsedValue))
                {
                    WhenCondition.ConditionOperator = parsedValue;
                }
            }
        }

        public List<string> FieldProperties
        {
            get
            {
                return DynamicFieldsHelper.GetFieldProperty(WhenCondition.FieldType);
            }
        }

        public string SelectedFieldProperty
        {
            get
            {
                return WhenCondition.FieldProperty.ToString();
            }
            set
            {
                // Text that cannot be parsed leaves FieldProperty unchanged.
                if (Enum.TryParse(value, out EnumFieldProperty parsedValue))
                {
                    WhenCondition.FieldProperty = parsedValue;
                }
            }
        }


        public List<string> FieldOperators
        {
            get
            {
                return DynamicFieldsHelper.GetFieldOperators(WhenCondition.FieldType);
            }
        }

        public string SelectedFieldOperator
        {
            get
            {
                return WhenCondition.FieldOperator.ToString();
            }
            set
            {
                // Unlike the other setters, a failed parse still assigns a value: it writes the
                // default value of FieldOperatorType.
                _ = Enum.TryParse(value, out FieldOperatorType parsedValue);
                WhenCondition.FieldOperator = parsedValue;
            }
        }

        /// <summary>
        /// Set from the owner's count of conditions when the row is created. This class does not
        /// update it afterwards.
        /// </summary>
        public bool HasMoreThanOneRecord { get; set; }

        public DynamicFieldsWhenConditionVm(WhenCondition whenCondition, List<WhenConditionFieldAndVariableTemplate> fieldsAndVariables, bool hasMoreThanOneRecord)
        {
            WhenCondition = whenCondition;
            FieldsAndVariables = fieldsAndVariables;

            DeleteWhenConditionCommand = new RelayCommand(ExecuteDeleteWhenCondition);

            RaisePropertyChanged("FieldsAndVariables");
            RaisePropertyChanged("SelectedFieldAndVariable");
            RaisePropertyChanged("SelectedConditionOperator");
            RaisePropertyChanged("SelectedFieldProperty");
            RaisePropertyChanged("SelectedFieldOperator");
            HasMoreThanOneRecord = hasMoreThanOneRecord;
            RaisePropertyChanged("HasMoreThanOneRecord");
        }

        public void ExecuteDeleteWhenCondition(object obj)
        {
            // The event starts with an empty handler, so Invoke runs even when no configuration
            // view model is subscribed.
            OnDeleteRequested.Invoke(WhenCondition.UniqueId);
        }

        /// <summary>
        /// The event is static, so a handler receives deletes from the rows of every instance until
        /// it is removed.
        /// </summary>
        public static event DeleteRequested OnDeleteRequested = delegate { };
        public delegate void DeleteRequested(string key);
    }
}
