using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;

namespace SmartButtons.Models
{
    /// <summary>
    /// Toolbox entry for the designer. It holds a factory for the control dropped onto the canvas,
    /// plus display and XML naming.
    /// </summary>
    public class DragDropUiControl
    {
        private string _xmlElementName;
        /// <summary>
        /// The factory runs on every read of Type, FeTemplate, AdornerTranslation and
        /// GenerateControl, so each read builds a fresh element.
        /// </summary>
        public DragDropUiControl(Func<FrameworkElement> feTemplate)
        {
            NewControl = feTemplate;
        }

        /// <summary>
        /// The Name to be shown for UI in toolbox
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The type name is used as the controlname
        /// </summary>
        public Type Type => FeTemplate.GetType();

        /// <summary>
        /// Digit we can use for quick access. With Left Ctrl will add the new design control and set focus
        /// </summary>
        public int QuickAccessDigit { get; set; }

        /// <summary>
        /// Maps the digit to a top-row number key: 3 gives Key.D3. A value with no matching key,
        /// such as 12, falls back to Key.D0.
        /// </summary>
        public Key QuickAccessKey => Enum.TryParse($"D{QuickAccessDigit}", true, out Key k) ? k : Key.D0;
        
        /// <summary>
        /// With this property we can use another Properties user control in designer for this control
        /// </summary>
        public string CustomPropertyViewControlName { get; set; }

        /// <summary>
        /// Control Name (used in designer toolbox and by default as xml element name
        /// </summary>
        public string ControlName
        {
            get
            {
                // When set, the custom property view name replaces the type name. It then also
                // becomes the default XML element name.
                var name = Type.Name;
                if (!string.IsNullOrEmpty(CustomPropertyViewControlName))
                {
                    name = CustomPropertyViewControlName;
                }
                return name;
            }
        }

        /// <summary>
        /// Ajusting the position of the drooped component in Canvas
        /// </summary>
        public Point AdornerTranslation => new Point(0, FeTemplate.Height);

        /// <summary>
        /// The framework element for the Drag and Drop UI toolbox
        /// </summary>
        public FrameworkElement FeTemplate => NewControl();

        /// <summary>
        /// Function to create a new control
        /// </summary>
        public Func<FrameworkElement> NewControl { get; internal set; }

        /// <summary>
        /// The element name used for the xml (if not set the control name is used)
        /// </summary>
        public string XmlElementName
        {
            // A null or empty name falls back to ControlName.
            get => string.IsNullOrEmpty(_xmlElementName) ? ControlName : _xmlElementName;
            set => _xmlElementName = value;
        }

        /// <summary>
        /// According the control data generate the correspond instance
        /// </summary>
        /// <returns></returns>
        public UIElement GenerateControl()
        {
            // Returns whatever the factory builds on this call.
            return NewControl();
        }

        private UIElement DeepCopy(UIElement element)
        {
            return (UIElement)XamlReader.Load(new XmlTextReader(new StringReader(XamlWriter.Save(element))));
        }
    }
}
