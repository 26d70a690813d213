using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace Fenvato.Smartpoint.Advertisement.Search
{
    /// <summary>
    /// Represents the search parameters to use when searching for ads.
    /// </summary>
    public class AdSearchParameters : IEnumerable<KeyValuePair<string, AdSearchCriterion>>
    {
        /// <summary>
        /// Separator placed after every name=value pair, in both GetQueryString and CacheKey.
        /// </summary>
        public const char ConcatenateChar = '&';
        /// <summary>
        /// Keyed by criterion name. The sorted order makes the query string and cache key
        /// independent of the order criteria were added, so equal sets of criteria produce equal
        /// strings.
        /// </summary>
        private readonly SortedList<string, AdSearchCriterion> _sortedList = new SortedList<string, AdSearchCriterion>();

        /// <summary>
        /// Guards every access to _sortedList. Monitor locks are reentrant, so members that call
        /// each other while holding it do not deadlock.
        /// </summary>
        private readonly object _syncLock = new object();

        #region Indexers and Properties

        /// <summary>
        /// Count of items in the search criteria list.
        /// </summary>
        public int Count
        {
            get { return _sortedList.Count; }
        }

        /// <summary>
        /// Gets or sets the AdSearchCriterion stored under the key.
        /// </summary>
        /// <param name="key">Key to lookup in SortedList.</param>
        /// <returns>AdSearchCriterion stored under the key; a missing key throws a KeyNotFoundException.</returns>
        public AdSearchCriterion this[string key]
        {
            get
            {
                lock (_syncLock)
                {
                    return _sortedList[key];
                }
            }
            set
            {
                lock (_syncLock)
                {
                    _sortedList[key] = value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true if the list contains an AdSearchCriterion with the passed key.
        /// </summary>
        /// <param name="key">The key of the AdSearchCriterion in the list to check the existence of.</param>
        /// <returns>true if the list contains an AdSearchCriterion with the passed key, otherwise false.</returns>
        public bool ContainsKey(string key)
        {
            lock (_syncLock)
            {
                return _sortedList.ContainsKey(key);
            }
        }

        /// <summary>
        /// Removes the entry with the associated key from internal SortedList if it exists.
        /// </summary>
        /// <param name="key">The key of the item to remove.</param>
        /// <returns>True if the item was found, otherwise false.</returns>
        public bool Remove(string key)
        {
            lock (_syncLock)
            {
                return _sortedList.Remove(key);
            }
        }

        /// <summary>
        /// Performs no validation, and adds the key and value to the internal sorted list.
        /// </summary>
        /// <param name="key">The key to add.</param>
        /// <param name="value">The value to add.</param>
        internal void Add(string key, AdSearchCriterion value)
        {
            lock (_syncLock)
            {
                // Throws if the key already exists or is null; AddCriterion is the path that
                // replaces an existing entry.
                _sortedList.Add(key, value);
            }
        }

        /// <summary>
        /// Adds a new AdSearchCriterion to the search criterion collection unless it is null.
        /// If a criterion with the same name already exists in the collection, it is replaced.
        /// </summary>
        /// <param name="criterion">The criterion to add.</param>
        public void AddCriterion(AdSearchCriterion criterion)
        {
            if (criterion != null)
            {
                string name = criterion.Name;
                // Holding the lock across the check and the write makes lookup-then-add atomic, so
                // two threads adding the same name cannot both reach Add and throw. The nested
                // ContainsKey and indexer calls take the same lock again, which reentrancy allows.
                lock (_syncLock)
                {
                    if (ContainsKey(name))
                    {
                        this[name] = criterion;
                    }
                    else
                    {
                        Add(name, criterion);
                    }
                }
            }
        }

        /// <summary>
        /// This method will append all the criteria in the collection of objects generating a string
        /// value useful in a query string for an outgoing HTTP request.
        /// </summary>
        /// <returns>String value representing the collection of objects.</returns>
        public string GetQueryString()
        {
            StringBuilder builder = new StringBuilder();
            lock (_syncLock)
            {
                // The Values list follows the sorted key order, so pairs are emitted
                // alphabetically by key.
                _sortedList.Values.ToList().ForEach(
                    criterion =>
                    {
                        string name = criterion.Name, value = criterion.Value;
                        // Directive names and values keep their case, so a size such as 336x280 is
                        // not sent as 336X280; everything else is upper-cased.
                        if (!QualifiedAdSearchCriteria.IsDirective(criterion))
                        {
                            name  = name.ToUpper();
                            value = value.ToUpper();
                        }
                        // Example: AdSize=336x280 and Airline=ua build
                        // "AdSize=336x280&AIRLINE=UA&" before the trailing separator is trimmed.
                        // An empty collection yields an empty string.
                        builder.AppendFormat("{0}={1}{2}", name, value, ConcatenateChar);
                    });
            }
            // Trim away the last ampersand if it exists by shortening
            // the StringBuilder's length.
            if (builder.Length > 0)
                builder.Length -= 1;
            return builder.ToString();
        }

        /// <summary>
        /// These values change on every request (a cache-buster GUID, the current date and times),
        /// so leaving them out lets otherwise identical requests share a key. The names must match
        /// the constants in QualifiedAdSearchCriteria exactly, because List.Contains compares
        /// case-sensitively.
        /// </summary>
        private static readonly List<string> CacheKeyIgnoreList = new List<string>() { "no.cache", "DATE", "SysTime", "Time" };

        /// <summary>
        /// Returns a key to be used in comparing the different objects that can represent
        /// a search criteria and check for their equality.
        /// </summary>
        [SuppressMessage("ReSharper", "PossiblyMistakenUseOfParamsMethod")]
        [SuppressMessage("ReSharper", "PossibleLatentImpreciseParamsAssignment")]
        public string CacheKey
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                lock (_syncLock)
                {
                    _sortedList.Values.ToList().ForEach(
                        criterion =>
                        {
                            // Some criteria we want to ignore when determining if the call parameters
                            // are the same, such as SysTime and no.cache.
                            if (!CacheKeyIgnoreList.Contains(criterion.Name))
                                builder.AppendFormat("{0}={1}{2}", criterion.Name, criterion.Value, ConcatenateChar);
                        });
                }

                // Unlike GetQueryString, names and values keep their case and the trailing
                // separator stays, so a key is only comparable with other CacheKey results. An
                // empty or fully ignored collection gives an empty string.
                return builder.ToString();
            }
        }

        #endregion

        #region Copy

        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        /// <returns></returns>
        public AdSearchParameters Clone()
        {
            lock (_syncLock)
            {
                AdSearchParameters clone = new AdSearchParameters();
                foreach (AdSearchCriterion criterion in _sortedList.Values)
                {
                    // Each copy is keyed by its criterion's Name rather than the original key. Add
                    // throws if two entries carry the same Name.
                    clone.Add(criterion.Name, new AdSearchCriterion(criterion.Name, criterion.Value));
                }

                return clone;
            }
        }

        #endregion

        #region Enumerator

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An IEnumerator{KeyValuePair{string, AdSearchCriterion}} that can be used to iterate through the collection.</returns>
        public IEnumerator<KeyValuePair<string, AdSearchCriterion>> GetEnumerator()
        {
            lock (_syncLock)
            {
                return _sortedList.GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            lock (_syncLock)
            {
                return _sortedList.GetEnumerator();
            }
        }

        #endregion

        /// <summary>
        /// Determines if the state of the object is valid.
        /// </summary>
        /// <returns>True if valid, otherwise false.</returns>
        public bool IsValid()
        {
            // Only the presence of RequestType is checked; every other criterion is optional.
            return ContainsKey(QualifiedAdSearchCriteria.RequestType);
        }
    }
}
