// Stand-in for WPF's collection of text elements (System.Windows.Documents.TextElementCollection): it only holds them.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Documents
{
    public class TextElementCollection<TextElementType> : IEnumerable<TextElementType>
    {
        private readonly List<TextElementType> items = new List<TextElementType>();

        /// <summary>
        /// This stub stores a null item and gives the element no parent. WPF's Add, by contrast,
        /// throws ArgumentNullException on null and inserts the element into its text tree.
        /// </summary>
        public void Add(TextElementType item) => items.Add(item);

        public void Clear() => items.Clear();

        public IEnumerator<TextElementType> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
