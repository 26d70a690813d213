/*
 * Return read-only copies of a collection with the end items dropped. The source is copied through
 * ToList and is never changed.
 */
namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Extensions
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public static class ReadOnlyCollectionExtensions
    {
        /// <summary>
        /// Needs at least two items, so [a, b, c] gives [b]. With fewer items, RemoveAt throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static ReadOnlyCollection<TItem> IgnoreFirstAndLastItems<TItem>(this ReadOnlyCollection<TItem> collection)
        {
            var result = collection.ToList();
            result.RemoveAt(0);
            result.RemoveAt(result.Count - 1);
            return result.AsReadOnly();
        }

        /// <summary>
        /// An empty collection throws, because RemoveAt receives -1.
        /// </summary>
        public static ReadOnlyCollection<TItem> IgnoreLastItem<TItem>(this ReadOnlyCollection<TItem> collection)
        {
            var result = collection.ToList();
            result.RemoveAt(result.Count - 1);
            return result.AsReadOnly();
        }
    }
}
