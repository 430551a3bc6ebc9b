using System;
using NationalInstruments.TestStand.PropertyLoader;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// A property that a source holds, as its plug-in reports it, for the step settings pane.
    /// </summary>
    [Serializable]
    public class ImportPropertyItemInSouce
    {
        /// <summary>
        /// Id of the property loader group of the property ("" for none).
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Sequence of the property, or "" for the target sequence(s).
        /// </summary>
        public string SequenceName { get; set; }

        /// <summary>
        /// Unique id of the step of a step property.
        /// </summary>
        public string StepId { get; set; }

        /// <summary>
        /// Lookup of the property within its category, or its alias.
        /// </summary>
        public string PropertyLookupOrAlias { get; set; }

        /// <summary>
        /// Category of the property (StationGlobals, FileGlobals, Locals, ...).
        /// </summary>
        public Category Category { get; set; }

        /// <summary>
        /// Type of the property as the source gives it.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// Lower bounds of an array property.
        /// </summary>
        public string LowerDimension { get; set; }

        /// <summary>
        /// Upper bounds of an array property.
        /// </summary>
        public string UpperDimension { get; set; }
    }

    /// <summary>
    /// A property loader group that a source holds, for the step settings pane.
    /// </summary>
    [Serializable]
    public class PropertySourceGroupInSouce
    {
        /// <summary>
        /// Name of the group.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Id of the group.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Description of the group.
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// An alias of a source and the property it stands for, for the step settings pane.
    /// </summary>
    [Serializable]
    public class AliasNamesInformation
    {
        /// <summary>
        /// The alias.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Complete lookup of the property the alias stands for.
        /// </summary>
        public string LookUp { get; set; }

        /// <summary>
        /// Category of the property.
        /// </summary>
        public Category Category { get; set; }

        /// <summary>
        /// Sequence of the property ("" when the lookup names none).
        /// </summary>
        public string Sequence { get; set; }

        /// <summary>
        /// Unique id of the step of a step property ("" when the lookup names none).
        /// </summary>
        public string StepId { get; set; }
    }
}
