/*
 * Holds plain settable properties for an item, including an optional object-to-object function,
 * and has no behaviour of its own.
 */
using System;

namespace SmartButtons.Models.GdsVariablesTemplate
{
    public class GdsItemTemplate
    {
        public string DisplayName { get; set; }
        public bool IsHidden { get; set; }
        public Func<Object, Object> CustomInsertFunc { get; set; }
        public string Id { get; set; }
        public bool IsDateTime { get; set; }
    }
}
