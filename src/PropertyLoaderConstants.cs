/*
 * Holds the property loader's shared constants: alias prefixes and the regular expressions built
 * from them, dotted lookup paths into TestStand property objects, result field names, data type
 * names, database column names, analyzer rule ids and group macros. Every member is a compile-time
 * const, so the regex constants are concatenated at compile time. Many values repeat the same word
 * under different names as separate literals rather than references, so changing one constant
 * leaves the others as they were.
 */
using System;
using System.Linq;

namespace NationalInstruments.TestStand.PropertyLoader
{
    static class PropertyLoaderConstants
    {
        /// <summary>
        /// These prefixes feed the alias patterns below, where each "\\" in C# becomes one regex
        /// backslash; for example SequenceLocalAliasPattern becomes
        /// Sequence(\[((?!]).)+\])?\.Locals\. and so matches both "Sequence.Locals." and
        /// "Sequence[Main].Locals.", the bracketed part taking one or more characters, none of
        /// which is "]".
        /// </summary>
        internal const string StationGlobalAliasPrefix = "StationGlobals";
        internal const string FileGlobalAliasPrefix = "FileGlobals";
        /// <summary>
        /// The lookup patterns further down spell these words as literals instead of using the
        /// prefixes, and they require a quoted name in brackets:
        /// Sequence\["(((?!"]).)+)"\]\.Locals\. matches Sequence["MainSequence"].Locals. with group
        /// 1 holding MainSequence, and in StepPropertyLookupPattern groups 1 and 3 hold the
        /// sequence and step names.
        /// </summary>
        internal const string SequenceAliasPrefix = "Sequence";
        internal const string SequenceLocalAliasPrefix = "Locals";
        internal const string SequenceParameterAliasPrefix = "Parameters";
        /// <summary>
        /// StepAliasPattern makes both bracketed parts optional, so "Sequence.Step.",
        /// "Sequence[A].Step." and "Sequence[A].Step[B]." all match; the Specific patterns require
        /// the brackets, and the Only patterns drop the trailing dot; none of these patterns
        /// carries ^ or $ anchors.
        /// </summary>
        internal const string StepAliasPrefix = "Step";
        /// <summary>
        /// This word appears both on its own in SequenceFileAttributesAliasPattern and inside
        /// SequenceAttributesAliasPattern, and since neither pattern is anchored, "Attributes\."
        /// also finds a match inside "Sequence.Attributes.X".
        /// </summary>
        internal const string AttributesAliasPrefix = "Attributes";
        /// <summary>
        /// The nine characters include the dot and square brackets that the alias patterns use as
        /// separators between prefix, bracketed name and property.
        /// </summary>
        internal const string InvalidAliasChars = ".<>[]{}'\"";
        /// <summary>
        /// Each of the current-file, current-sequence and all-sequences markers exists in two
        /// spellings, with and without a space, and each spelling includes the angle brackets.
        /// </summary>
        internal const string CurrentSequenceFileFormat1 = "<CurrentSequenceFile>";
        internal const string CurrentSequenceFileFormat2 = "<Current Sequence File>";
        internal const string CurrentSequenceFormat1 = "<CurrentSequence>";
        internal const string CurrentSequenceFormat2 = "<Current Sequence>";
        internal const string AllSequencesFormat1 = "<AllSequences>";
        internal const string AllSequencesFormat2 = "<All Sequences>";
        internal const string AllPropertyLoaderGroup = "<AllPropertyLoaderGroup>";
        /// <summary>
        /// Its value differs from the PL_PLUGIN section name kept in DBConstants.
        /// </summary>
        internal const string SectionName = "PROPERTY_LOADER";
        internal const string AnalyzerSectionName = "PL_ANALYZER_RULES";
        
        //Alias patterns to find aliases for the properties
        //Station Globals 
        // Ex. StationGlobals.Locals.Property01
        internal const string StationGlobalAliasPattern = StationGlobalAliasPrefix + "\\.";
        //File Globals
        internal const string FileGlobalAliasPattern = FileGlobalAliasPrefix + "\\.";
        //SequenceFile Attributes
        internal const string SequenceFileAttributesAliasPattern = AttributesAliasPrefix + "\\.";
        //Sequence Local
        internal const string SequenceLocalAliasPattern = SequenceAliasPrefix + "(\\[((?!]).)+\\])?" + "\\." + SequenceLocalAliasPrefix + "\\.";
        //Sequence Parameter
        internal const string SequenceParameterAliasPattern = SequenceAliasPrefix + "(\\[((?!]).)+\\])?" + "\\." + SequenceParameterAliasPrefix + "\\.";
        //Sequence Attributes
        internal const string SequenceAttributesAliasPattern = SequenceAliasPrefix + "(\\[((?!]).)+\\])?" + "\\." + AttributesAliasPrefix + "\\.";
        //Step Properties
        internal const string StepAliasPattern = SequenceAliasPrefix + "(\\[((?!]).)+\\])?" + "\\." + StepAliasPrefix + "(\\[((?!]).)+\\])?" + "\\.";
        //New Multiple Instance Sequence Alias Pattern
        internal const string SpecificSequenceAliasPattern = SequenceAliasPrefix + "\\[((?!]).)+\\]";
        //New Multiple Instance Step Alias Pattern
        internal const string SpecificStepAliasPattern = StepAliasPrefix + "\\[((?!]).)+\\]";
        //New Multiple Instance Sequence only Alias Pattern
        internal const string SequenceOnlyAliasPattern = SequenceAliasPrefix + "(\\[((?!]).)+\\])?";
        //New Multiple Instance Step only Alias Pattern
        internal const string StepOnlyAliasPattern = StepAliasPrefix + "(\\[((?!]).)+\\])?";

        //Alias patterns to find lookups for the properties
        //Station Globals Lookup
        // Ex. StationGlobals.Locals.Property01
        internal const string StationGlobalLookupPattern = "StationGlobals" + "\\.";
        //File Globals Lookup
        internal const string FileGlobalLookupPattern = "FileGlobals" + "\\.";
        //SequenceFile Attributes Lookup
        internal const string SequenceFileAttributesLookupPattern = "Attributes" + "\\.";
        //Sequence Local Lookup
        internal const string SequenceLocalLookupPattern = "Sequence" + "\\[\"(((?!\"]).)+)\"\\]" + "\\." + "Locals" + "\\.";
        //Sequence Parameter Lookup
        internal const string SequenceParameterLookupPattern = "Sequence" + "\\[\"(((?!\"]).)+)\"\\]" + "\\." + "Parameters" + "\\.";
        //Sequence Attributes Lookup
        internal const string SequenceAttributesLookupPattern = "Sequence" + "\\[\"(((?!\"]).)+)\"\\]" + "\\." + "Attributes" + "\\.";
        //Step Properties Lookup
        internal const string StepPropertyLookupPattern = "Sequence" + "\\[\"(((?!\"]).)+)\"\\]" + "\\." + "Step" + "\\[\"(((?!\"]).)+)\"\\]" + "\\.";

        //Result Prefixes
        internal const string StationGlobalResultPrefix = "StationGlobals";
        /// <summary>
        /// The result prefixes repeat the alias prefix words as separate literals, so they do not
        /// follow changes to the alias prefixes.
        /// </summary>
        internal const string FileGlobalResultPrefix = "FileGlobals";
        internal const string SequenceResultPrefix = "Sequence";
        internal const string SequenceLocalResultPrefix = "Locals";
        internal const string SequenceParameterResultPrefix = "Parameters";
        internal const string StepResultPrefix = "Step";
        /// <summary>
        /// Unlike the other result prefixes, this one is a two-part dotted name, while
        /// AttributesResultPrefix holds the bare word.
        /// </summary>
        internal const string SequenceFileAttributesResultPrefix = "SequenceFile.Attributes";
        internal const string AttributesResultPrefix = "Attributes";
        /// <summary>
        /// Main, Setup and Cleanup are the three TestStand step group names.
        /// </summary>
        internal const string MainStepGroupResultPrefix = "Main";
        internal const string SetupStepGroupResultPrefix = "Setup";
        internal const string CleanupStepGroupResultPrefix = "Cleanup";
        
        //StationGlobal Filename
        internal const string StationGlobalsFileNameForResult = "StationGlobals";

        //Data Types
        internal const string NumericTypeName = "Number";
        /// <summary>
        /// The 64-bit integer type names are "Number" followed by a space and the representation in
        /// braces, so they differ from NumericTypeName by that suffix.
        /// </summary>
        internal const string NumericSigned64TypeName = "Number {Signed 64-bit Integer}";
        internal const string NumericUnsigned64TypeName = "Number {Unsigned 64-bit Integer}";
        internal const string StringTypeName = "String";
        internal const string BooleanTypeName = "Boolean";
        internal const string ContainerTypeName = "Container";


        //PropertyLoaderSources Lookup
        internal const string PropertyLoaderSourcesLookup = "PropertyLoaderSources";

        //Lookup for SelectedSequenceFile
        internal const string UseCurrentFileLookup = "Options.CommonOptions.SequenceFile.UseCurrentFile";
        /// <summary>
        /// These paths spell out SelectedSequenceFileLookup plus a final segment as whole literals,
        /// so renaming that node means editing each of them as well.
        /// </summary>
        internal const string TargetSequenceFilePathLookup = "Options.CommonOptions.SequenceFile.SequenceFilePath";
        internal const string TargetSequenceLookup = "Options.CommonOptions.SequenceFile.Sequence";

        //Lookup for Source Location
        internal const string SourceLocationLookup = "Options.CommonOptions.Source.Location";
        
        //Lookup for AliasLocation
        internal const string AliasLocationLookup = "Options.CommonOptions.Source.AliasLocation";
        /// <summary>
        /// UseAliasLookup and AliasLocationLookup sit under the same Options.CommonOptions.Source
        /// node as SourceLocationLookup.
        /// </summary>
        internal const string UseAliasLookup = "Options.CommonOptions.Source.UseAlias";
        
        //Lookup for Plugin Id
        internal const string PluginIdLookup = "PluginId";
        
        //Lookup for Plugin Name
        internal const string PluginNameLookup = "PluginName";
        
        //Lookup for Enabled
        internal const string EnabledLookup = "Enabled";

        //Lookup for ImportAllData
        internal const string ImportAllDataFromSourceLookup = "Options.CommonOptions.ImportAllDataInSource";

        //Lookup for PropertyLoaderGroups
        internal const string PropertyLoaderGroupsLookup = "Options.CommonOptions.SequenceFile.PropertyLoaderGroups";

        //Lookup for Selected Properties
        internal const string SelectedPropertiesLookup = "SelectedProperties";
        /// <summary>
        /// Unlike the Options paths, SelectedPropertiesLookup and SelectedExpressionsLookup are
        /// single top-level names with no dots.
        /// </summary>
        internal const string SelectedExpressionsLookup = "SelectedExpressions";
        //Lookup for CommonOptions
        internal const string CommonOptionsLookup = "Options.CommonOptions";

        //Lookup for Plugin specific options;
        internal const string PluginSpecificOptionsLookup = "Options.PluginSpecific";

        //Lookup for SelectedSequenceFile
        internal const string SelectedSequenceFileLookup = "Options.CommonOptions.SequenceFile";

        //Lookup for LogDataInResult
        internal const string LogDataInResultLookup = "LogDataInResult";

        //Lookups for PropertyLoaderGroup
        internal const string GroupIdLookup = "GroupId";
        /// <summary>
        /// The group lookups are undotted names, unlike the Options paths above.
        /// </summary>
        internal const string GroupNameLookup = "GroupName";
        internal const string UseExpressionForGroupNameAndIdLookup = "UseExpressionForGroupNameAndId";
        /// <summary>
        /// GroupIdExpressionLookup and GroupNameExpressionLookup sit beside the plain GroupId and
        /// GroupName lookups, with UseExpressionForGroupNameAndIdLookup naming the flag between
        /// them.
        /// </summary>
        internal const string GroupIdExpressionLookup = "GroupIdExpression";
        internal const string GroupNameExpressionLookup = "GroupNameExpression";
        internal const string GroupDescriptionLookup = "GroupDescription";
        internal const string GroupPreconditionLookup = "Precondition";
        internal const string IncludeAllPropertiesInGroupLookup = "IncludeAllPropertiesInGroup";
        /// <summary>
        /// DataLookup is the bare name "Data".
        /// </summary>
        internal const string DataLookup = "Data";

        //Lookups for Station Global TS and CurrentUser object;
        internal const string CurrentUserObjName = "CurrentUser";
        /// <summary>
        /// StationGlobalCurrentUserLookup equals StationGlobalTSLookup, a dot, and
        /// CurrentUserObjName, written out as one literal.
        /// </summary>
        internal const string StationGlobalTSLookup = "TS";
        internal const string StationGlobalCurrentUserLookup = "TS.CurrentUser";
        /// <summary>
        /// This is the only lookup defined through another constant, so it always equals
        /// StationGlobalAliasPrefix.
        /// </summary>
        internal const string StationGlobalLookup = StationGlobalAliasPrefix;
        
        //Lookups for PropertyLoaderResult 
        internal const string ListOfUpdatedPropertiesInResultLookup = "ListOfUpdatedProperties";
        /// <summary>
        /// Its value is spelled "PropertyLookup", while the PropertyLookup constant further down
        /// holds "PropertyLookUp" with an uppercase U.
        /// </summary>
        internal const string PropertyLookupInResultLookup  = "PropertyLookup";
        internal const string OldValueInResultLookup = "OldValue";
        internal const string NewValueInResultLookup = "NewValue";
        internal const string SequenceFileInResultLookup = "SequenceFile";
        /// <summary>
        /// NumberOfUpdatedProperties and Sources are names of result fields kept beside
        /// ListOfUpdatedProperties, OldValue and NewValue.
        /// </summary>
        internal const string NumberOfUpdatedPropertiesInResultLookup = "NumberOfUpdatedProperties";
        internal const string SourcesInResultLookup = "Sources";
        /// <summary>
        /// Same text as AttributesAliasPrefix and AttributesResultPrefix, kept as a separate
        /// literal.
        /// </summary>
        internal const string AttributesLookup = "Attributes"; 

        //Lookups for Plugin Modules
        internal const string PluginModulesLookup = "PropertyLoaderPluginModules";

        //Lookups for Error
        internal const string ErrorCodeLookup = "Result.Error.Code";
        /// <summary>
        /// The three error lookups are dotted paths under Result.Error, giving the code, the
        /// message and the occurred flag.
        /// </summary>
        internal const string ErrorMessageLookup = "Result.Error.Msg";
        internal const string ErrorOccurredLookup = "Result.Error.Occurred";

        //Column Names for Database Plugin
        internal const string ColumnOrdinalPosition = "ORDINAL_POSITION";
        /// <summary>
        /// These names match the columns of the standard INFORMATION_SCHEMA.COLUMNS view.
        /// </summary>
        internal const string ColumnName = "COLUMN_NAME";
        internal const string ColumnType = "DATA_TYPE";
        internal const string ColumnLength = "CHARACTER_MAXIMUM_LENGTH";

        //AnalyzerRuleIDs
        internal const string InvalidPropertyValueRuleId = "NI_InvalidPropertyValue";
        /// <summary>
        /// Each analyzer rule id begins with "NI_".
        /// </summary>
        internal const string FileNotFoundRuleId = "NI_FileNotFound";
        internal const string PropertyLoaderSourceRuleId = "NI_InvalidPropertyLoaderSource";

        //PropertyLoader 
        internal const string PropertyLoaderDirName = "PropertyLoader";
        /// <summary>
        /// This file name carries the .ini extension, while StationGlobalsFileNameForResult holds
        /// the same base name without it.
        /// </summary>
        internal const string StationGlobalsFilename = "StationGlobals.ini";

        //Expressions
        internal const string ExpressionPropertyLoaderGroupName = "Expressions";

        //MaximumFilesInSettingsFile
        internal const int MaxFilesInSettingsFile = 10;

        //Settings
        internal const string SettingsLookup = "Settings";
        /// <summary>
        /// The expression constants are capitalized as "True" and "False".
        /// </summary>
        internal const string IdentifierLookup = "Identifier";
        internal const string TrueExpressionConst = "True";
        internal const string FalseExpressionConst = "False";
        
        //Group Macros
        internal const string GroupNameMacro = "$(GroupName)";
        /// <summary>
        /// Each macro keeps the "$(" and ")" around its name as part of the string.
        /// </summary>
        internal const string GroupIdMacro = "$(GroupId)";
        internal const string GroupIndexMacro = "$(GroupIndex)";

        //Alias Lookup String
        internal const string AliasNameLookup = "AliasName";

        //Property Lookup String
        internal const string PropertyLookup = "PropertyLookUp";

        //Category Names for SupportedPaths
        //Categories returned can depend on plugin and should only be mapped back for validation.
        //Do not use it for anything else.
        //Use Category enum instead.
        internal const string StationGlobalCategoryName = "StationGlobals";
        internal const string FileGlobalCategoryName = "FileGlobals";
        internal const string SequenceLocalCategoryName = "Locals";
        internal const string SequenceParameterCategoryName = "Parameters";
        internal const string SequenceFileAttributeCategoryName = "Attributes";

    }
}
