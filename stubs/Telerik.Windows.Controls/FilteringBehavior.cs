// Stand-in for Telerik's auto-complete filtering: the items whose text (at the search path) matches the search text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Controls
{
    public enum TextSearchMode
    {
        StartsWith,
        Contains
    }

    public class FilteringBehavior
    {
        public virtual IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            return items.Cast<object>().Except(escapedItems ?? Enumerable.Empty<object>()).Where(item =>
            {
                string text = Convert.ToString(string.IsNullOrEmpty(textSearchPath) ? item : item.GetType().GetProperty(textSearchPath)?.GetValue(item)) ?? string.Empty;
                return textSearchMode == TextSearchMode.StartsWith
                    ? text.StartsWith(searchText ?? string.Empty, StringComparison.CurrentCultureIgnoreCase)
                    : text.IndexOf(searchText ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }).ToList();
        }
    }
}
