using System;

namespace Fenvato.Smartpoint.Advertisement.Search
{
    /// <summary>
    /// A simple search criteria class
    /// </summary>
    public class AdSearchCriterion
    {
        /// <summary>
        /// The name of the search criterion
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The value of the search criterion
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Create a new search criterion
        /// </summary>
        public AdSearchCriterion(string name, string value)
        {
            // Both name and value must be non-null and non-empty, so a criterion never holds a
            // blank part.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("The name or value is invalid.");

            }
            
            Name = name;
            Value = value;
            
        }
    }
}
