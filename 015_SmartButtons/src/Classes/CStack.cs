/*
 * Keeps at most a fixed number of texts, oldest first: push appends and drops the oldest past the
 * capacity, while pop and Last read the newest.
 */
using System.Collections.Generic;
using System.Linq;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Keeps the last N typed texts: pushing beyond the capacity drops the oldest.
    /// </summary>
    public class CStack
    {
        private readonly int _capacity;
        private readonly List<string> _items = new List<string>();

        /// <summary>
        /// A capacity of zero or less keeps nothing, since each push removes the text it just
        /// added.
        /// </summary>
        public CStack(int capacity)
        {
            _capacity = capacity;
        }

        public int count => _items.Count;

        public void push(string text)
        {
            _items.Add(text);
            // With capacity 3, a fourth push makes the count 4, so the first text pushed is
            // removed.
            if (_items.Count > _capacity)
            {
                _items.RemoveAt(0);
            }
        }

        public string pop()
        {
            if (_items.Count == 0)
            {
                // An empty stack gives null instead of throwing.
                return null;
            }
            string last = _items[_items.Count - 1];
            _items.RemoveAt(_items.Count - 1);
            return last;
        }

        public string Last() => _items.LastOrDefault();

        public void clear() => _items.Clear();

        /// <summary>The kept texts, oldest first, joined.</summary>
        public string listToString() => string.Concat(_items);
    }
}
