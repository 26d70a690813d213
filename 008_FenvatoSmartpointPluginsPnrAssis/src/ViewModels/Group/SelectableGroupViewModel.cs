/*
 * Serves as the base for groups whose content follows a combo box. Each assignment to
 * SelectedValue stores the value, raises the change notification, then calls PopulateGroupControls
 * so the subclass fills its controls, and typed text goes to SelectedTextChanged the same way.
 */
using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group
{
    public abstract class SelectableGroupViewModel<T> : ControlsGroupViewModel
    {
        protected T selectedValue;
        private string text;
        /// <summary>
        /// This is the shared separator that subclasses put before a control suffix.
        /// </summary>
        protected const string Dot = ".";

        protected abstract void SelectedTextChanged(string value);
        protected abstract void PopulateGroupControls(T fare);

        protected SelectableGroupViewModel(AccountActivityGroup group) : base(group)
        {
        }

        public virtual T SelectedValue
        {
            get
            {
                return selectedValue;
            }
            set
            {
                selectedValue = value;
                OnPropertyChanged("SelectedValue");
                // Runs on every assignment, including null and the value already held, since
                // nothing compares the old and new values.
                SelectedValueChanged(value);
            }
        }

        public virtual string Text {
            get { return text;} 
            set
            {
                text = value;
                OnPropertyChanged("Text");
                SelectedTextChanged(value);
            }
        }

        public virtual bool IsComboEditable { get; protected set; }

        public List<ComboboxItem<T>> Items { get; protected set; }

        protected void SelectedValueChanged(T value)
        {
            PopulateGroupControls(value);
        }
    }
}
