using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SmartButtons.Interfaces;

namespace SmartButtons.Models.DynamicWindow
{
    [Serializable]
    public class FieldBehaviour
    {
        [XmlAttribute]
        public string FieldName { get; set; }
        [XmlAttribute]
        public EnumFieldType FieldType { get; set; }
        [XmlAttribute]
        public FieldBehaviourAction Action { get; set; }
        /// <summary>
        /// Initialised so a behaviour read from XML with no conditions has an empty list rather
        /// than null.
        /// </summary>
        public List<WhenCondition> Conditions { get; set; } = new List<WhenCondition>();
    }

    /// <summary>
    /// XmlType and XmlElement make the list serialize as repeated FieldBehaviour elements under a
    /// FieldBehaviours element, with no extra wrapper for the list.
    /// </summary>
    [Serializable]
    [XmlType("FieldBehaviours")]
    public class FieldBehaviourWrapper
    {
        [XmlElement( ElementName = "FieldBehaviour")]
        public List<FieldBehaviour> FieldBehaviours { get; set; } = new List<FieldBehaviour>();
    }

    public class VariableBehaviourTemplate : IControlBehaviorChanged
    {
        private readonly string _variableValue;

        public VariableBehaviourTemplate(string variableName, string variableValue)
        {
            VariableName = variableName;
            _variableValue = variableValue;
        }

        public string VariableName { get; set; }
        public EnumFieldType FieldType { get { return EnumFieldType.Variable; } }
        
        public List<IControlBehaviorChanged> LinkedControls {
            get {
                throw new NotImplementedException();
            }
            set {
                throw new NotImplementedException();
            }
        }

        public event EventHandler<BehaviourChangeArgs> ControlStateChanged;

        /// <summary>
        /// fieldProperty is ignored; every property yields the same fixed value.
        /// </summary>
        public string GetValue(EnumFieldProperty fieldProperty)
        {
            return _variableValue;
        }

        public void SetControlState(object args, BehaviorChangeType behaviorChangeType)
        {
            throw new NotImplementedException();
        }
        
        protected virtual void OnControlStateChanged(BehaviourChangeArgs e)
        {
            ControlStateChanged?.Invoke(this, e);
        }
    }

    [Serializable]
    public class WhenCondition : ConditionBase
    {
        /// <summary>
        /// Conditions are joined through ConditionOperator, so their order, as set by
        /// ConditionNumber, matters when evaluating.
        /// </summary>
        [XmlAttribute]
        public int ConditionNumber { get; set; }
        /// <summary>
        /// Name of the TextBox that is bound to a variables that will change another field's state.
        /// </summary>
        [XmlAttribute]
        public string FieldName { get; set; }
        /// <summary>
        /// Type of the TextBox that is bound to a variables that will change another field's state.
        /// </summary>
        [XmlAttribute]
        public EnumFieldType FieldType { get; set; }
        /// <summary>
        /// Property of the textbox we wish to compare on
        /// </summary>
        [XmlAttribute]
        public EnumFieldProperty FieldProperty { get; set; }
        /// <summary>
        /// Operator to determine if comparison is equals or not equals
        /// </summary>
        [XmlAttribute]
        public FieldOperatorType FieldOperator { get; set; }
        /// <summary>
        /// The value to compare against
        /// </summary>
        [XmlAttribute]
        public string Value { get; set; }
        [XmlAttribute]
        public string GroupName { get; set; }

        /// <summary>
        /// Operator to join execution of the next conditional operator criteria
        /// </summary>
        [XmlAttribute]
        public ConditionOperatorType ConditionOperator { get; set; }
    }

    public class WhenConditionFieldAndVariableTemplate
    {
        public WhenConditionFieldAndVariableTemplate(string fieldName, EnumFieldType fieldType)
        {
            FieldName = fieldName;
            FieldType = fieldType;
        }
        public string FieldName { get; set; }
        public EnumFieldType FieldType { get; set; }

        /// <summary>
        /// Shown in lists as "FieldName - FieldType", for example "Passenger - Variable".
        /// </summary>
        public override string ToString()
        {
            return $"{FieldName} - {FieldType}";
        }
    }
}
