using System.Collections.Generic;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// A Property Loader group as the property selector edits it: an element of a source's
    /// Options.CommonOptions.SequenceFile.PropertyLoaderGroups with its selected property lookups and, for import, every
    /// lookup of the group in the source.
    /// </summary>
    public class PropertyLoaderGroupDetails
    {
        #region Constructors

        /// <summary>
        /// Creates a group with no properties.
        /// </summary>
        /// <param name="id">GroupId.</param>
        /// <param name="name">GroupName.</param>
        /// <param name="description">GroupDescription.</param>
        /// <param name="precondition">Precondition.</param>
        public PropertyLoaderGroupDetails(string id, string name, string description, string precondition)
        {
            Id = id;
            Name = name;
            Description = description;
            Precondition = precondition;
            SelectedLookUpStrings = new StringKeyedCollection();
            AllLookUpStrings = new StringKeyedCollection();
            Sequences = new List<string>();
        }

        #endregion

        #region Properties

        /// <summary>Id of the group.</summary>
        public string Id { get; set; }

        /// <summary>Name of the group.</summary>
        public string Name { get; set; }

        /// <summary>Description of the group.</summary>
        public string Description { get; set; }

        /// <summary>Precondition of the group.</summary>
        public string Precondition { get; set; }

        /// <summary>Lookups of the properties selected in the group.</summary>
        public StringKeyedCollection SelectedLookUpStrings { get; set; }

        /// <summary>Lookups of every property of the group.</summary>
        public StringKeyedCollection AllLookUpStrings { get; set; }

        /// <summary>True when the group holds file globals.</summary>
        public bool ContainsFileGlobals { get; set; }

        /// <summary>True when the group holds station globals.</summary>
        public bool ContainsStationGlobals { get; set; }

        /// <summary>True when the group holds attributes of the sequence file.</summary>
        public bool ContainsSequenceFileAttributes { get; set; }

        /// <summary>Sequences whose variables the group holds.</summary>
        public List<string> Sequences { get; set; }

        #endregion
    }
}
