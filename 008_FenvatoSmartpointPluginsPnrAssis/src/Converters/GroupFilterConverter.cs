/*
 * WPF converter that filters a list of control groups by whether they are inherited, so a view can
 * bind the same list twice and show either the inherited or the non-inherited groups.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Converters
{
    public class GroupFilterConverter : IValueConverter
    {
        public bool InheritGroups { get; set; }

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            var groups = (List<ControlsGroupViewModel>) value;
            // The value must be a List<ControlsGroupViewModel>; the filter runs lazily each time
            // the result is enumerated, and ConvertBack is not supported.
            return groups.Where(g => g.IsInherit == InheritGroups);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
