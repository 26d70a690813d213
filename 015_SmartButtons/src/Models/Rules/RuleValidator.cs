/*
 * Combines validation results from a fixed set of controls. The constructor subscribes to each
 * control's ValidationStatusChanged, and each report replaces that control's last status in a
 * dictionary. After every report it recomputes the overall IsValid and a list of distinct errors
 * across the controls that have reported, then raises ValidationChanged. ValidateAllControls calls
 * ValidateNow on every control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartButtons.Classes;
using SmartButtons.Interfaces;

namespace SmartButtons.Models.Rules
{
    internal class RuleValidator
    {
        private readonly Dictionary<INotifyValidationChanged, ValidationStatusChangedEventArgs> _validationDictionary = new Dictionary<INotifyValidationChanged, ValidationStatusChangedEventArgs>();
        private readonly IReadOnlyCollection<INotifyValidationChanged> _allControlsWithValidation;
        public event EventHandler<ValidationChangedEventArgs> ValidationChanged;

        public bool IsValid { get; private set; }

        public string[] ValidationErrors { get; private set; }

        public RuleValidator(IReadOnlyCollection<INotifyValidationChanged> allControlsWithValidation)
        {
            // IsValid stays true until the first report arrives.
            IsValid = true;//optimistic!
            _allControlsWithValidation = allControlsWithValidation;
            foreach (var control in allControlsWithValidation)
            {
                control.ValidationStatusChanged += ValidatedTextBoxOnValidationStatusChanged;
            }
        }

        private void ValidatedTextBoxOnValidationStatusChanged(object sender, ValidationStatusChangedEventArgs validationStatusChangedEventArgs)
        {
            var validationControlComment = sender as INotifyValidationChanged;
            if (validationControlComment == null)
                return;

            // The indexer overwrites any earlier status from the same control, so only its latest
            // report counts.
            _validationDictionary[validationControlComment] = validationStatusChangedEventArgs;
            // Only controls that have reported so far are counted; controls that have not reported
            // do not count against validity.
            var isValid = _validationDictionary.All(a => a.Value.IsValid);

            // Errors from invalid controls are merged with duplicates removed, so two controls
            // that report the same message produce it once.
            var validationErrors = _validationDictionary.Where(a => a.Value.IsValid == false).SelectMany(a => a.Value.ValidationErrors).Distinct();

            ValidationErrors = validationErrors.ToArray();
            OnValidationChanged(isValid, validationErrors.ToArray());

            // IsValid changes only after the event is raised, so a handler that reads this
            // property still sees the old value. ValidationErrors and the event arguments already
            // hold the new values.
            IsValid = isValid;
        }

        protected virtual void OnValidationChanged(bool isValid, string[] errors)
        {
            // The sender passed to handlers is the boxed isValid value, not the validator.
            ValidationChanged?.Invoke(isValid, new ValidationChangedEventArgs(isValid, errors));
        }

        public void ValidateAllControls()
        {
            foreach (var validationControl in _allControlsWithValidation)
            {
                validationControl.ValidateNow();
            }
        }
    }
}
