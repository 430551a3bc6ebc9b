using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// An ordered set of property lookup strings; each string is its own key (compared without case, as TestStand
    /// compares names).
    /// </summary>
    public class StringKeyedCollection : KeyedCollection<string, string>
    {
        /// <summary>
        /// Creates an empty collection.
        /// </summary>
        public StringKeyedCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Creates a copy of a collection.
        /// </summary>
        /// <param name="other">The collection to copy.</param>
        public StringKeyedCollection(IEnumerable<string> other)
            : this()
        {
            foreach (string item in other)
            {
                Add(item);
            }
        }

        /// <summary>
        /// The key of an item: the string itself.
        /// </summary>
        protected override string GetKeyForItem(string item)
        {
            return item;
        }
    }
}
