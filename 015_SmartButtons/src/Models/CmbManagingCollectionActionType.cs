/*
 * Actions on a managed collection, each with display text in a Description attribute. Values are
 * explicit, 0 to 8, so NoAction is the default and reordering members leaves stored numbers
 * unchanged.
 */
using System.ComponentModel;

namespace SmartButtons.Models
{
    public enum CmbManagingCollectionActionType
    {
        [Description("No action")]
        NoAction=0,
        
        [Description("First element")]
        First=1, 
        
        [Description("Last element")]
        Last=2,
      
        [Description("Minimum number")]
        Minimum=3,
        
        [Description("Maximum number")]
        Maximum=4,
        
        [Description("Count elements")]
        Count=5,
        [Description("Sum of numbers")]
        Sum = 6,
        [Description("Average of numbers")]
        Average = 7,
        [Description("Return all elements")]
        ReturnAll = 8,
    }
}
