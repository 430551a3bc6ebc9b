using System;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// The underlying data type for the "SupportedProperties" member of the OverrideOptions object.
    /// </summary>
    [Serializable]
    //Precautionary measures so as to not break back/forward compatibility or forward reference.
#pragma warning disable 0672        
    internal class CSupportedProperties : SupportedProperties
    {
        /// <summary>
        /// Creates a new instance of CSupportedProperties
        /// </summary>
        internal CSupportedProperties()
        {
            // Empty arrays rather than null let the loader read Length and iterate before a plugin
            // assigns its own lists.
            TypeNames = new string[0];
            PropertyLookups = new string[0];
        }

        /// <summary>
        /// Specifies an array of types supported by the SupportedProperties property lookups.
        /// </summary>
        public string[] TypeNames { get; set; }
        /// <summary>
        /// Specifies an array of supported properties which the loader will then use to dynamically populate its
        /// "Source Properties" listbox.
        /// </summary>
        public string[] PropertyLookups { get; set; }
    }
#pragma warning restore 0672
}
