/*
 * Bindable description of one text box validation rule: its type, error message, and a numeric or
 * text parameter. ErrorMessage, NumValue and TextValue raise change notifications through
 * SimpleViewModelBase, but Type does not.
 */
using SmartButtons.Classes;
using Fenvato.MvvmHelper.ViewModels;

namespace SmartButtons.Models
{
    public class ValidationRule : SimpleViewModelBase
    {
        private string _errorMessage;
        private int _numValue;
        private string _textValue;

        public TextBoxValidationType Type { get; set; }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        public int NumValue
        {
            get => _numValue;
            set
            {
                _numValue = value;
                OnPropertyChanged();
            }
        }
        public string TextValue
        {
            get => _textValue;
            set
            {
                _textValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// TypeName is computed from Type through GetDescription on every read and raises no
        /// notification of its own.
        /// </summary>
        public string TypeName => Type.GetDescription();
    }
}
