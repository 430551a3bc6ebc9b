using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// This class holds the information about an Imported Property.
    /// </summary>
    [Serializable]
    internal class CImportPropertyItem : ImportPropertyItem
    {
        /// <summary>
        /// Creates a new instance of CImportPropertyItem
        /// </summary>
        internal CImportPropertyItem()
        {
            // Every string starts empty rather than null, and both categories start Unknown. An
            // item built here can therefore be compared or shown before any field is set.
            GroupId = String.Empty;
            SequenceName = String.Empty;
            StepId = String.Empty;
            PropertyLookupOrAlias = String.Empty;
            Category = Category.Unknown;
            TypeName = String.Empty;
            LowerDimension = String.Empty;
            UpperDimension = String.Empty;
            // The internal lookup members start empty like the public ones. This constructor does
            // not copy the public values into them.
            InternalPropertyLookup = String.Empty;
            InternalCategory = Category.Unknown;
            InternalSequenceName = String.Empty;
            InternalStepId = String.Empty;
        }

        /// <summary>
        /// Creates a new instance of CImportPropertyItem from instance of CImportPropertyItem
        /// </summary>
        internal CImportPropertyItem(CImportPropertyItem importPropertyItem)
        {
            // Copies all twelve members, including the internal ones used when an alias is in
            // play. Any member added to this class must also be copied here, or clones keep its
            // default value. All members are strings or enum values, so the clone shares nothing
            // mutable with the source.
            GroupId = importPropertyItem.GroupId;
            SequenceName = importPropertyItem.SequenceName;
            StepId = importPropertyItem.StepId;
            PropertyLookupOrAlias = importPropertyItem.PropertyLookupOrAlias;
            Category = importPropertyItem.Category;
            TypeName = importPropertyItem.TypeName;
            LowerDimension = importPropertyItem.LowerDimension;
            UpperDimension = importPropertyItem.UpperDimension;
            InternalPropertyLookup = importPropertyItem.InternalPropertyLookup;
            InternalCategory = importPropertyItem.InternalCategory;
            InternalSequenceName = importPropertyItem.InternalSequenceName;
            InternalStepId = importPropertyItem.InternalStepId;
        }

        /// <summary>
        /// Specifies the group id if the property comes from a group in the source.
        /// </summary>
        public string GroupId { get; set; }
        /// <summary>
        /// Specifies the sequence name which this property will import to.
        /// </summary>
        public string SequenceName { get; set; }
        /// <summary>
        /// Specifies the step ID.
        /// </summary>
        public string StepId { get; set; }
        /// <summary>
        /// Specifies the property lookup or the property alias.
        /// </summary>
        public string PropertyLookupOrAlias { get; set; }
        /// <summary>
        /// Specifies the category of the source property.
        /// </summary>
        public Category Category { get; set; }
        /// <summary>
        /// Specifies the type of the target runtime property(ies).
        /// A target property is a property within the destination sequence file. 
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// Specifies the lower dimension of the destination property.
        /// </summary>
        public string LowerDimension { get; set; }
        /// <summary>
        /// Specifies the upper dimension of the destination property.
        /// </summary>
        public string UpperDimension { get; set; }

        /// <summary>
        /// Specifies the actual property lookup, if property alias is used.
        /// For most destination sequence file types, this member is set to PropertyLookup.
        /// However, some destination sequence file types can store multiple properties with the same name. 
        /// In such a case, the destination sequence file cannot find the property based on just the name. 
        /// For example, the .seq sequence file type can store multiple locals and parameters with the same name in different steps.
        /// </summary>
        internal string InternalPropertyLookup { get; set; }
        /// <summary>
        /// Specifies the category, if the property alias is used
        /// </summary>
        internal Category InternalCategory { get; set; }
        /// <summary>
        /// Specifies the actual sequence name, if the alias is used.
        /// For most destination sequence file types, this member will be set to SequenceName.
        /// However, some destination sequence file types can store multiple properties with the same name. 
        /// In such a case, the destination sequence file cannot find the property based on just the name. 
        /// For example, the .seq sequence file type can store multiple locals and parameters with the same name in different steps. 
        /// </summary>
        internal string InternalSequenceName { get; set; }
        /// <summary>
        /// Specifies the actual step id, if property alias is used.
        /// For most destination sequence file types, this member will be set to StepId.
        /// However, some destination sequence file types can store multiple properties with the same name. 
        /// In such a case the destination sequence file cannot find the property based on just the name. 
        /// For example, the .seq sequence file type can store multiple locals and parameters with the same name in different steps.
        /// </summary>
        internal string InternalStepId { get; set; }
    }
}
