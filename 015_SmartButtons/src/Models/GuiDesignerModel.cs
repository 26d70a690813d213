/*
 * Links one designed UI element and its XML configuration to callbacks that the designer supplies.
 * SaveAction receives property dictionaries, and the other delegates handle field behaviours and
 * checks on variable names. DesignerPropertiesControlBase sets View to itself.
 */
using SmartButtons.Models.DynamicWindow;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace SmartButtons.Models
{
    public class GuiDesignerModel
    {
        public FrameworkElement UiElement { get; set; }
        public Action<Dictionary<string,object>> SaveAction { get; set; }
        public XElement XmlConfig { get; set; }
        public UserControl View { get; set; }
        public Action<Dictionary<string, object>> ShowFieldsBehaviourAction { get; set; }
        public Action<string, string> ReplaceFieldsBehaviourVariableName { get; set; }
        public Func<string, bool> VariableNameAlreadyExists { get; set; }
        public Func<string, EnumFieldType, bool> HasFieldBehaviours { get; set; }

    }
}
