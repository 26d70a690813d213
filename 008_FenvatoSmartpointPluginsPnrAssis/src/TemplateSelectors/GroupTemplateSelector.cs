/*
 * Maps each group view model to a view type by its group type and returns a DataTemplate that
 * builds that view, named with the group's unique name. Items that are not group view models, or
 * whose Group is null, get an empty template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Group;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.TemplateSelectors
{
    class GroupTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate dt = new DataTemplate();
            
            if (item is ControlsGroupViewModel controlItem && controlItem.Group != null)
            {
                FrameworkElementFactory element;
                Type type;

                switch (controlItem.Group.Type)
                {
                    // These ten group types all render through GroupView.
                    case eGroupType.Default  :
                    case eGroupType.FullLine :
                    case eGroupType.Banking  :
                    case eGroupType.Tax      :
                    case eGroupType.Remarks  :
                    case eGroupType.TicketPayment:
                    case eGroupType.Tour     :
                    case eGroupType.TourDetails:
                    case eGroupType.FormOfPayment:
                    case eGroupType.PnrElement:
                        type = typeof(GroupView);
                        break;

                    case eGroupType.Empty    :
                        type = typeof(EmptyGroupView);
                        break;
                    
                    case eGroupType.Snapshot :
                        type = typeof(SnapshotView);
                        break;

                    case eGroupType.Separator:
                        // A separator is a plain FrameworkElement, which has no visual content of
                        // its own.
                        type = typeof(FrameworkElement);
                        break;

                    // Group types not listed here raise ArgumentException.
                    default:
                        throw new ArgumentException("Group not supported");
                }

                // Unlike controls, the group's unique name is used as the element name unchanged,
                // with dots kept.
                element = new FrameworkElementFactory(type, controlItem.Group.UniqueName);

                dt.VisualTree = element;
            }

            return dt;
        }
    }
}
