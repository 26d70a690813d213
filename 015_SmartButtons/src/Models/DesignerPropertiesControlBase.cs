/*
 * Serves as the base for designer property panels. Each panel binds to itself and registers itself
 * as the View of the GuiDesignerModel it receives. While EnableUpdateEvents is true, it calls the
 * derived UpdateDesignerControl after a key release, a loss of focus and each of its own property
 * changes. Derived panels gather their values into a dictionary for UpdateDesigner, which adds the
 * tab index when those fields are shown and passes the dictionary to the model's SaveAction. Tab
 * index fields are shown only for type names listed in Helper.ListOfTypesSupportingTabIndex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using SmartButtons.Classes;

namespace SmartButtons.Models
{
    public abstract class DesignerPropertiesControlBase : UserControl, INotifyPropertyChanged
    {
        private bool _showTabIndexFields;
        private int _controlTabIndex;

        protected XElement DesignerXmlConfig => DesignerModel?.XmlConfig;

        public GuiDesignerModel DesignerModel { get; }

        public bool EnableUpdateEvents { get; set; }

        /// <summary>
        /// This constructor leaves DesignerModel null and wires no events.
        /// </summary>
        protected DesignerPropertiesControlBase()
        {
        }

        protected DesignerPropertiesControlBase(GuiDesignerModel designerModel)
        {
            // Setting a reference to the data Context to self for the XAML Binding of local properties 
            DataContext = this;
            DesignerModel = designerModel;
            DesignerModel.View = this;
            KeyUp += (s, a) =>
            {
                if (EnableUpdateEvents) UpdateDesignerControl();
                // Marking key-up as handled stops it from bubbling to parent elements.
                a.Handled = true;
            };

            LostFocus += (s, a) =>
            {
                if (EnableUpdateEvents) UpdateDesignerControl();
            };
            PropertyChanged += (sender, args) =>
            {
                if (EnableUpdateEvents) UpdateDesignerControl();
            };
            // The check uses the short name of the runtime type, so it matches the concrete
            // derived panel. EnableUpdateEvents is still false at this point, so the
            // PropertyChanged raised here does not call the derived update during construction.
            if (Helper.ListOfTypesSupportingTabIndex.Contains(GetType().Name))
            {
                ShowTabIndexFields = true;
            }
        }

        protected void UpdateDesigner(Dictionary<string, object> dic)
        {
            // Dictionary.Add throws if the derived panel already added a ControlTabIndex key.
            if (ShowTabIndexFields) dic.Add("ControlTabIndex", ControlTabIndex);
            DesignerModel.SaveAction(dic);
        }

        public abstract void UpdateDesignerControl();

        public virtual void UpdatePositionAndSize(Rect rect, bool sizeChanged)
        {
        }

        public bool ShowTabIndexFields
        {
            get => _showTabIndexFields;
            set
            {
                _showTabIndexFields = value;
                OnPropertyChanged();
            }
        }

        public int ControlTabIndex
        {
            get => _controlTabIndex;
            set
            {
                _controlTabIndex = value;
                OnPropertyChanged();
            }
        }

        public abstract void LoadData();

        public abstract string GenerateXml();

        public void SetTabIndexProperty()
        {
            //ControlTabIndex
            int.TryParse(DesignerXmlConfig.AttributeIC("TabIndex")?.Value, out var tabIndex);
            // A missing TabIndex attribute or a value that does not parse leaves tabIndex at 0,
            // because TryParse sets the out value to zero when it fails.
            ControlTabIndex = tabIndex;
        }

        public virtual string VariableName => string.Empty;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
