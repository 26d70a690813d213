/*
 * Event data for one control's validation result: an id, a pass or fail flag and the error
 * messages, with the list starting empty.
 */
using System;
using System.Collections.Generic;

namespace SmartButtons.Models.Rules
{
    public class ValidationStatusChangedEventArgs : EventArgs
    {
        public string Uid { get; set; }
        public bool IsValid { get; set; }
        public List<string> ValidationErrors { get; set; } = new List<string>();
    }
}
