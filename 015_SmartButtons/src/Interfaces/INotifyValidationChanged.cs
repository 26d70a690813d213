using System;

namespace SmartButtons.Interfaces
{
    ///<summary> Control that uses validation should handle this interface </summary>
    public interface INotifyValidationChanged
    {
        event EventHandler<Models.Rules.ValidationStatusChangedEventArgs> ValidationStatusChanged;
        /// <summary>
        /// A custom-view flag that lets a control skip or change its validation display.
        /// </summary>
        bool IsCustomView { get; set; }
        void ValidateNow();
    }
}
