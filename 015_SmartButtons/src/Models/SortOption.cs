/*
 * Sort orders: priority, alphabetical or date; Priority is the default 0.
 */
namespace SmartButtons.Models
{
    public enum SortOption { Priority, Alphabetically, Date };
}
