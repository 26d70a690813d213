/*
 * Contract for controls that report and accept behaviour changes: they raise ControlStateChanged,
 * take new state through SetControlState, return values per field property and list linked
 * controls.
 */
using System;
using System.Collections.Generic;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;

namespace SmartButtons.Interfaces
{
    public interface IControlBehaviorChanged
    {
        event EventHandler<BehaviourChangeArgs> ControlStateChanged;

        void SetControlState(object args, BehaviorChangeType behaviorChangeType);

        string GetValue(EnumFieldProperty fieldProperty);
        string VariableName { get; set; }
        EnumFieldType FieldType { get; }

        List<IControlBehaviorChanged> LinkedControls { get; set; }
    }
}
