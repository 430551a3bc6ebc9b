// Stand-in for NI's CSV (41DC9DED-3DD3-4F46-89E2-BA08B660973B) and TXT (28EE5C36-0A80-4E4D-BFB9-19FE8A294614) Property Loader
// plug-ins: one managed MEF assembly that reads and writes property values through the Property Loader's plug-in interfaces.
//
// The source file is a table of the stand-in's own: one property per row, the cells separated by a comma (.csv) or a tab (.txt).
// A cell holding the delimiter, a double quote or a line break is written in double quotes, its double quotes doubled.
// The first row names the columns, in any order; only Lookup and Value are required:
//   Group       id of the property loader group ("" for none)
//   Sequence    sequence of a local, parameter, step property or sequence attribute; empty: the target sequence(s)
//   StepId      unique id of the step of a step property (as the step's StepUniqueIdLookup gives it)
//   Category    StationGlobals, FileGlobals, Locals, Parameters, Step, SequenceFileAttributes or SequenceAttributes
//   Lookup      lookup within the category (Limit, Limits.Low, Items[0].Name) or an alias (<Name>); when the file has no
//               Category column the lookup starts with the category (Step.Limits.Low)
//   Type        Number, Number {Signed 64-bit Integer}, Number {Unsigned 64-bit Integer}, String or Boolean, "[]" after it for
//               an array (what Import creates a missing property as)
//   Dimensions  bounds of an array: [0..2], or [0..1][0..3] for two dimensions (empty: as many elements as the value has)
//   Value       a number with the decimal point of the options, True or False, or a string as it is; an array is a list in
//               brackets, [1.5; 2; 3] or ["a"; "b"] (strings in double quotes with \" and \\), its elements in row order
// Export writes a row for each property of a simple type or array of simple types (a container is written as the rows of its
// fields). With FileFormatType 1 (flattened) each array element is a row of its own (Lookup Values[2], with the Type and
// Dimensions of the array); Import reads both forms. Example:
//   Group,Sequence,StepId,Category,Lookup,Type,Dimensions,Value
//   ,,,StationGlobals,Limit,Number,,4.5
//   ,MainSequence,,Locals,Values,Number[],[0..2],[1; 2; 3]
// Plug-in specific options: DecimalPoint (".", "," or "<StationOptionsDecimalPoint>": the decimal separator of the current
// culture), FileFormatType (0 default, 1 flattened), OptionalColumnsToExport (flags: 1 Sequence, 2 Category, 4 Type).
// Aliases: when the source has an alias location, a table of the same delimiter there with the columns Lookup and Alias.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

// The Excel and Database stand-ins (stubs/ExcelPlugin, stubs/DatabasePlugin) are plug-ins of this kind with a table of their own.
[assembly: InternalsVisibleTo("NI_Excel")]
[assembly: InternalsVisibleTo("AldeLor")]

namespace NationalInstruments.TestStand.PropertyLoader.CsvTxtPlugins
{
    /// <summary>
    /// The plug-ins of this assembly, found by the Property Loader through MEF: CSV and tab delimited TXT.
    /// </summary>
    [Export(typeof(IPropertyLoaderPlugins))]
    public class DelimitedTextPlugins : PluginList
    {
        /// <summary>
        /// Creates the list.
        /// </summary>
        public DelimitedTextPlugins()
            : base(new DelimitedTextPlugin("41DC9DED-3DD3-4F46-89E2-BA08B660973B", ',', "csv", "NI Comma Delimited Text (*.csv)",
                       "Imports and exports property values in a comma delimited text file."),
                   new DelimitedTextPlugin("28EE5C36-0A80-4E4D-BFB9-19FE8A294614", '\t', "txt", "NI Tab Delimited Text (*.txt)",
                       "Imports and exports property values in a tab delimited text file."))
        {
        }
    }

    /// <summary>
    /// The plug-ins of a stand-in plug-in assembly, in a fixed order; the class each assembly exports derives from it.
    /// </summary>
    public abstract class PluginList : IPropertyLoaderPlugins
    {
        private readonly IPropertyLoaderPlugin[] mPlugins;

        internal PluginList(params IPropertyLoaderPlugin[] plugins)
        {
            mPlugins = plugins;
        }

        /// <summary>
        /// Returns an enumerator over the plug-ins, always in the same order.
        /// </summary>
        public IEnumerator<IPropertyLoaderPlugin> GetEnumerator()
        {
            return ((IEnumerable<IPropertyLoaderPlugin>)mPlugins).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mPlugins.GetEnumerator();
        }
    }

    /// <summary>
    /// A plug-in for a delimited text file of the format described at the top of this file.
    /// </summary>
    internal class DelimitedTextPlugin : IPropertyLoaderPlugin
    {
        private const string DecimalPointOption = "DecimalPoint";
        private const string FileFormatTypeOption = "FileFormatType";
        private const string OptionalColumnsOption = "OptionalColumnsToExport";
        private const int SequenceColumnFlag = 1;
        private const int CategoryColumnFlag = 2;
        private const int TypeColumnFlag = 4;
        private const string AliasColumn = "Alias";

        private readonly string mId;
        private readonly char mDelimiter;
        private readonly string mExtension;
        private readonly string mFormatDescription;
        private readonly string mDescription;

        /// <summary>
        /// Creates the plug-in of the given id for files with the given delimiter and extension.
        /// </summary>
        internal DelimitedTextPlugin(string id, char delimiter, string extension, string formatDescription, string description)
        {
            mId = id;
            mDelimiter = delimiter;
            mExtension = extension;
            mFormatDescription = formatDescription;
            mDescription = description;
        }

        #region Information and options

        /// <summary>
        /// Fills in the id, the source type (file), the descriptions and the file extension.
        /// </summary>
        public void GetPluginInformation(PropertyLoaderPluginInfo pluginInformation)
        {
            pluginInformation.Id = mId;
            pluginInformation.Type = SourceType.File;
            pluginInformation.Description = mDescription;
            pluginInformation.FormatDescription = mFormatDescription;
            pluginInformation.Extension = mExtension;
            pluginInformation.IconName = "";
        }

        /// <summary>
        /// Returns new plug-in specific options with their defaults: DecimalPoint ".", FileFormatType 0 and all optional columns.
        /// </summary>
        public PropertyObject GetPluginSpecificOptions(PropertyLoaderContext propertyLoaderContext)
        {
            PropertyObject options = propertyLoaderContext.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
            options.SetValString(DecimalPointOption, (int)PropertyOptions.PropOption_InsertIfMissing, ".");
            options.SetValNumber(FileFormatTypeOption, (int)PropertyOptions.PropOption_InsertIfMissing, 0);
            options.SetValNumber(OptionalColumnsOption, (int)PropertyOptions.PropOption_InsertIfMissing, SequenceColumnFlag | CategoryColumnFlag | TypeColumnFlag);
            return options;
        }

        /// <summary>
        /// Returns a one-line summary of the options of the operation of the context.
        /// </summary>
        public string GetPluginSpecificOptionsSummary(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
        {
            string summary = "Decimal point: '" + GetDecimalPoint(pluginSpecificOptions) + "'";
            if (propertyLoaderContext.Operation == Operation.Export)
            {
                int optionalColumns = GetNumberOption(pluginSpecificOptions, OptionalColumnsOption, SequenceColumnFlag | CategoryColumnFlag | TypeColumnFlag);
                summary += (GetNumberOption(pluginSpecificOptions, FileFormatTypeOption, 0) == 1 ? ", one row per array element" : "")
                    + ", columns: " + string.Join(", ", GetColumns(optionalColumns));
            }
            return summary;
        }

        /// <summary>
        /// Shows what the options mean.
        /// </summary>
        public void DisplayPluginSpecificOptionsHelp(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
        {
            MessageBox.Show("Decimal point: the decimal separator of the numbers in the file ('<StationOptionsDecimalPoint>': the one of the current culture).\n"
                + "File format type (export): 0 writes an array in one row as [1; 2; 3], 1 writes a row for each element.\n"
                + "Optional columns (export): Sequence, Category and Type. Without a Category column the lookup starts with the category.",
                mFormatDescription);
        }

        /// <summary>
        /// Says what the plug-in supports: all data in the source, export, groups, aliases, view and browse; the plug-in reads
        /// and writes the aliases itself when the source has an alias location.
        /// </summary>
        public void GetOverrideOption(PropertyLoaderContext propertyLoaderContext, OverrideOptions overrideOptions)
        {
            overrideOptions.OverrideAlias = string.IsNullOrEmpty(propertyLoaderContext.AliasLocation) ? OverrideAlias.None : OverrideAlias.Override;
            overrideOptions.SupportsImportAllData = true;
            overrideOptions.SupportsExport = true;
            overrideOptions.SupportsGroups = true;
            overrideOptions.SupportsAliases = true;
            overrideOptions.SupportsViewSource = true;
            overrideOptions.SupportsBrowseSource = true;
        }

        /// <summary>
        /// Does nothing: the options of the CSV and TXT plug-ins are edited by the Import/Export tool's own CSV/TXT editors.
        /// </summary>
        public void ConfigurePluginSpecificOptions(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions, SequenceFileLoader sequenceFileLoader)
        {
        }

        #endregion

        #region Aliases

        /// <summary>
        /// Adds the aliases of the alias table at the alias location.
        /// </summary>
        public void ImportAlias(PropertyLoaderContext propertyLoaderContext, AliasNames aliasNames)
        {
            List<string> columns;
            string path = ResolvePath(propertyLoaderContext, propertyLoaderContext.AliasLocation, true);
            foreach (Func<string, string> cell in PropertyTable.ReadRows(path, ReadTable(propertyLoaderContext, path, null), new[] { PropertyTable.LookupColumn, AliasColumn }, out columns))
            {
                aliasNames.Insert(cell(PropertyTable.LookupColumn), cell(AliasColumn));
            }
        }

        /// <summary>
        /// Writes the aliases as the alias table at the alias location.
        /// </summary>
        public void ExportAlias(PropertyLoaderContext propertyLoaderContext, AliasNames aliasNames)
        {
            List<IDictionary<string, string>> rows = new List<IDictionary<string, string>>();
            foreach (AliasName aliasName in aliasNames)
            {
                rows.Add(new Dictionary<string, string> { { PropertyTable.LookupColumn, aliasName.Lookup }, { AliasColumn, aliasName.Alias } });
            }
            WriteTable(propertyLoaderContext, ResolvePath(propertyLoaderContext, propertyLoaderContext.AliasLocation, false), null,
                PropertyTable.ToCells(new[] { PropertyTable.LookupColumn, AliasColumn }, rows));
        }

        #endregion

        #region Import and export

        /// <summary>
        /// Lists every property of the source with its group, sequence, step id, lookup or alias, category, type and dimensions,
        /// and the groups of the source.
        /// </summary>
        public void GetImportPropertyItems(PropertyLoaderContext propertyLoaderContext, ImportPropertyItems importPropertyItems,
                                           PropertySourceGroups propertySourceGroups, Options options, PropertyObject pluginSpecificOptions)
        {
            HashSet<string> groupIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string path = ResolvePath(propertyLoaderContext, propertyLoaderContext.SourceLocation, true);
            foreach (PropertyEntry entry in PropertyTable.ReadEntries(path, ReadTable(propertyLoaderContext, path, pluginSpecificOptions)))
            {
                ImportPropertyItem item = importPropertyItems.Create();
                item.GroupId = entry.GroupId;
                item.SequenceName = entry.SequenceName;
                item.StepId = entry.StepId;
                item.PropertyLookupOrAlias = entry.LookupOrAlias;
                item.Category = entry.Category;
                item.TypeName = entry.TypeName;
                item.LowerDimension = entry.LowerBounds;
                item.UpperDimension = entry.UpperBounds;
                importPropertyItems.Insert(item);
                if (groupIds.Add(entry.GroupId))
                {
                    PropertySourceGroup group = propertySourceGroups.Create();
                    group.ID = entry.GroupId;
                    group.Name = entry.GroupId;
                    group.Description = "";
                    propertySourceGroups.Insert(group);
                }
            }
        }

        /// <summary>
        /// Sets the values of the source into the loader objects.
        /// </summary>
        public void Import(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFileLoader, ImportOptions importOptions,
                           PropertyObject pluginSpecificOptions, out string importSummary)
        {
            string path = ResolvePath(propertyLoaderContext, propertyLoaderContext.SourceLocation, true);
            int count = Load(propertyLoaderContext, path, sequenceFileLoader, importOptions, pluginSpecificOptions, true);
            importSummary = string.Format(CultureInfo.InvariantCulture, "{0} properties imported from '{1}'.", count, path);
        }

        /// <summary>
        /// Checks that the source can be imported: every value fits its property and, with the Error action, every property
        /// of the loader objects is in the source. Throws on the first problem; changes nothing.
        /// </summary>
        public void ValidateImport(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFileLoader, ImportOptions importOptions,
                                   PropertyObject pluginSpecificOptions)
        {
            Load(propertyLoaderContext, ResolvePath(propertyLoaderContext, propertyLoaderContext.SourceLocation, true), sequenceFileLoader, importOptions, pluginSpecificOptions, false);
        }

        /// <summary>
        /// Writes the values of the loader objects to the source, with the columns and the array format of the options.
        /// </summary>
        public void Export(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFileLoader, ExportOptions exportOptions,
                           PropertyObject pluginSpecificOptions, out string exportSummary)
        {
            string decimalPoint = GetDecimalPoint(pluginSpecificOptions);
            bool oneRowPerElement = GetNumberOption(pluginSpecificOptions, FileFormatTypeOption, 0) == 1;
            int optionalColumns = GetNumberOption(pluginSpecificOptions, OptionalColumnsOption, SequenceColumnFlag | CategoryColumnFlag | TypeColumnFlag);
            List<IDictionary<string, string>> rows = new List<IDictionary<string, string>>();
            List<string> columns = GetColumns(optionalColumns);
            int count = 0;
            foreach (KeyValuePair<PropertyEntry, LoaderObject> pair in GetLoaderObjects(sequenceFileLoader))
            {
                PropertyObject propertyObject = pair.Value.PropertyObject;
                if (propertyObject == null || !IsSimple(propertyObject.Type))
                {
                    continue;
                }
                PropertyEntry entry = pair.Key;
                string lookup = columns.Contains(PropertyTable.CategoryColumn) ? entry.LookupOrAlias : entry.LookupWithCategory;
                Dictionary<string, string> row = new Dictionary<string, string>
                {
                    { PropertyTable.GroupColumn, entry.GroupId }, { PropertyTable.SequenceColumn, entry.SequenceName }, { PropertyTable.StepIdColumn, entry.StepId },
                    { PropertyTable.CategoryColumn, entry.Category.ToString() }, { PropertyTable.LookupColumn, lookup }, { PropertyTable.TypeColumn, GetTypeName(propertyObject.Type) }
                };
                count++;
                if (propertyObject.Type.ValueType != PropertyValueTypes.PropValType_Array)
                {
                    row[PropertyTable.ValueColumn] = FormatValue(propertyObject, decimalPoint);
                    rows.Add(row);
                    continue;
                }
                row[PropertyTable.DimensionsColumn] = PropertyTable.FormatDimensions(propertyObject.Type.ArrayDimensions.LowerBoundsString,
                                                                                     propertyObject.Type.ArrayDimensions.UpperBoundsString);
                int numElements = propertyObject.GetNumElements();
                if (!oneRowPerElement || numElements == 0)
                {
                    PropertyValueTypes elementType = propertyObject.Type.ElementType.ValueType;
                    row[PropertyTable.ValueColumn] = PropertyTable.JoinList(Enumerable.Range(0, numElements).Select(i => FormatValue(propertyObject.GetPropertyObjectByOffset(i, 0), decimalPoint)),
                        elementType == PropertyValueTypes.PropValType_String || elementType == PropertyValueTypes.PropValType_Enum);
                    rows.Add(row);
                    continue;
                }
                for (int i = 0; i < numElements; i++)
                {
                    rows.Add(new Dictionary<string, string>(row)
                    {
                        [PropertyTable.LookupColumn] = lookup + propertyObject.GetArrayIndex("", 0, i),
                        [PropertyTable.ValueColumn] = FormatValue(propertyObject.GetPropertyObjectByOffset(i, 0), decimalPoint)
                    });
                }
            }
            string path = ResolvePath(propertyLoaderContext, propertyLoaderContext.SourceLocation, false);
            WriteTable(propertyLoaderContext, path, pluginSpecificOptions, PropertyTable.ToCells(columns, rows));
            exportSummary = string.Format(CultureInfo.InvariantCulture, "{0} properties exported to '{1}'.", count, path);
        }

        /// <summary>
        /// Opens the source file with the program the system associates with it.
        /// </summary>
        public void ViewPropertyLoaderSource(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
        {
            Process.Start(ResolvePath(propertyLoaderContext, propertyLoaderContext.SourceLocation, true));
        }

        /// <summary>
        /// Lets the user choose a file: to open for import, to save for export. Returns null if the user cancels.
        /// </summary>
        public string BrowsePropertyLoaderSource(PropertyLoaderContext propertyLoaderContext, string sourceLocation, PropertyObject pluginSpecificOptions)
        {
            using (FileDialog dialog = propertyLoaderContext.Operation == Operation.Export ? (FileDialog)new SaveFileDialog() : new OpenFileDialog())
            {
                dialog.Filter = mFormatDescription + "|*." + mExtension + "|All files (*.*)|*.*";
                dialog.FileName = sourceLocation;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Reads the source and sets (or, if not applying, only checks) the value of each of its properties in the loader objects.
        /// With the Error action for properties not in the source, throws if a loader object of a simple type got no value.
        /// </summary>
        /// <returns>The number of properties in the source.</returns>
        private int Load(PropertyLoaderContext propertyLoaderContext, string path, SequenceFileLoader sequenceFileLoader, ImportOptions importOptions, PropertyObject pluginSpecificOptions, bool apply)
        {
            string decimalPoint = GetDecimalPoint(pluginSpecificOptions);
            HashSet<LoaderObject> loaded = new HashSet<LoaderObject>();
            List<PropertyEntry> entries = PropertyTable.ReadEntries(path, ReadTable(propertyLoaderContext, path, pluginSpecificOptions));
            foreach (PropertyEntry entry in entries)
            {
                foreach (LoaderObject loaderObject in sequenceFileLoader.GetLoaderObjects(entry.GroupId, entry.Category, entry.LookupOrAlias, entry.SequenceName, entry.StepId))
                {
                    if (loaderObject.PropertyObject != null)
                    {
                        SetValue(loaderObject.PropertyObject, entry, decimalPoint, apply);
                        loaded.Add(loaderObject);
                    }
                }
            }
            if (importOptions.PropertyNotPresentInSourceAction == PropertyNotPresentInSource.Error)
            {
                List<string> missing = GetLoaderObjects(sequenceFileLoader)
                    .Where(pair => pair.Value.PropertyObject != null && IsSimple(pair.Value.PropertyObject.Type) && !loaded.Contains(pair.Value))
                    .Select(pair => pair.Key.Description).ToList();
                if (missing.Count > 0)
                {
                    throw new InvalidDataException(string.Format("The source '{0}' has no value for {1}.", path, string.Join(", ", missing)));
                }
            }
            return entries.Count;
        }

        /// <summary>
        /// Returns every loader object of the sequence file loader, each with its location and complete lookup (or alias).
        /// </summary>
        private static IEnumerable<KeyValuePair<PropertyEntry, LoaderObject>> GetLoaderObjects(SequenceFileLoader sequenceFileLoader)
        {
            foreach (PropertyLoaderGroup group in sequenceFileLoader.PropertyLoaderGroups)
            {
                List<KeyValuePair<PropertyEntry, LoaderObjects>> scopes = new List<KeyValuePair<PropertyEntry, LoaderObjects>>
                {
                    Scope(group.ID, "", "", Category.StationGlobals, group.StationGlobalLoaders),
                    Scope(group.ID, "", "", Category.FileGlobals, group.FileGlobalLoaders),
                    Scope(group.ID, "", "", Category.SequenceFileAttributes, group.SequenceFileAttributeLoaders)
                };
                foreach (SequenceLoader sequenceLoader in group.SequenceLoaders)
                {
                    string sequenceName = sequenceLoader.Sequence.Name;
                    scopes.Add(Scope(group.ID, sequenceName, "", Category.Locals, sequenceLoader.LocalLoaders));
                    scopes.Add(Scope(group.ID, sequenceName, "", Category.Parameters, sequenceLoader.ParameterLoaders));
                    scopes.Add(Scope(group.ID, sequenceName, "", Category.SequenceAttributes, sequenceLoader.AttributeLoaders));
                    foreach (StepLoader stepLoader in sequenceLoader.StepLoaders)
                    {
                        scopes.Add(Scope(group.ID, sequenceName, stepLoader.UniqueStepId, Category.Step, stepLoader.LoaderObjects));
                    }
                }
                foreach (KeyValuePair<PropertyEntry, LoaderObjects> scope in scopes)
                {
                    foreach (KeyValuePair<PropertyEntry, LoaderObject> pair in GetLoaderObjects(scope.Key, scope.Value, ""))
                    {
                        yield return pair;
                    }
                }
            }
        }

        private static IEnumerable<KeyValuePair<PropertyEntry, LoaderObject>> GetLoaderObjects(PropertyEntry location, LoaderObjects loaderObjects, string parentLookup)
        {
            foreach (LoaderObject loaderObject in loaderObjects)
            {
                string lookup = parentLookup.Length == 0 || loaderObject.LookupString.StartsWith("[", StringComparison.Ordinal)
                    ? parentLookup + loaderObject.LookupString : parentLookup + "." + loaderObject.LookupString;
                yield return new KeyValuePair<PropertyEntry, LoaderObject>(location.At(string.IsNullOrEmpty(loaderObject.AliasName) ? lookup : "<" + loaderObject.AliasName + ">"), loaderObject);
                foreach (KeyValuePair<PropertyEntry, LoaderObject> pair in GetLoaderObjects(location, loaderObject.LoaderObjects, lookup))
                {
                    yield return pair;
                }
            }
        }

        private static KeyValuePair<PropertyEntry, LoaderObjects> Scope(string groupId, string sequenceName, string stepId, Category category, LoaderObjects loaderObjects)
        {
            return new KeyValuePair<PropertyEntry, LoaderObjects>(new PropertyEntry { GroupId = groupId ?? "", SequenceName = sequenceName, StepId = stepId ?? "", Category = category }, loaderObjects);
        }

        /// <summary>
        /// Sets (or, if not applying, only checks) the value of the entry into the property object.
        /// </summary>
        private static void SetValue(PropertyObject propertyObject, PropertyEntry entry, string decimalPoint, bool apply)
        {
            PropertyObjectType type = propertyObject.Type;
            if (type.ValueType != PropertyValueTypes.PropValType_Array)
            {
                if (entry.Elements != null)
                {
                    throw new InvalidDataException(entry.Description + " is not an array, but the source has elements of it.");
                }
                SetScalar(apply ? propertyObject : null, type, entry.Value, decimalPoint, entry);
                return;
            }
            List<KeyValuePair<string, string>> elements = entry.Elements
                ?? PropertyTable.SplitList(entry.Value, entry.Description).Select(value => new KeyValuePair<string, string>(null, value)).ToList();
            if (apply && entry.LowerBounds.Length > 0)
            {
                type.ArrayDimensions.SetBoundsByStrings(entry.LowerBounds, entry.UpperBounds);
            }
            else if (apply)
            {
                propertyObject.SetNumElements(elements.Count, 0);
            }
            for (int i = 0; i < elements.Count; i++)
            {
                PropertyObject element = !apply ? null
                    : elements[i].Key == null ? propertyObject.GetPropertyObjectByOffset(i, 0) : propertyObject.GetPropertyObject(elements[i].Key, 0);
                SetScalar(element, type.ElementType, elements[i].Value, decimalPoint, entry);
            }
        }

        /// <summary>
        /// Parses the text as a value of the type and sets it into the target, if there is one.
        /// </summary>
        private static void SetScalar(PropertyObject target, PropertyObjectType type, string text, string decimalPoint, PropertyEntry entry)
        {
            try
            {
                switch (type.ValueType)
                {
                    case PropertyValueTypes.PropValType_Number:
                        if (type.Representation == PropertyRepresentations.PropRep_Int64)
                        {
                            long value = long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
                            target?.SetValInteger64("", 0, value);
                        }
                        else if (type.Representation == PropertyRepresentations.PropRep_UInteger64)
                        {
                            ulong value = ulong.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
                            target?.SetValUnsignedInteger64("", 0, value);
                        }
                        else
                        {
                            double value = double.Parse(text.Replace(decimalPoint, "."), NumberStyles.Float, CultureInfo.InvariantCulture);
                            target?.SetValNumber("", 0, value);
                        }
                        break;
                    case PropertyValueTypes.PropValType_Boolean:
                        bool flag = bool.Parse(text.Trim());
                        target?.SetValBoolean("", 0, flag);
                        break;
                    case PropertyValueTypes.PropValType_String:
                    case PropertyValueTypes.PropValType_Enum:
                        target?.SetValString("", 0, text);
                        break;
                    default:
                        throw new InvalidDataException(entry.Description + " is a " + type.ValueType + "; a table holds numbers, strings, booleans and arrays of them.");
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                throw new InvalidDataException(string.Format("'{0}' is not a {1} value for {2}.", text, GetTypeName(type), entry.Description), ex);
            }
        }

        private static string FormatValue(PropertyObject propertyObject, string decimalPoint)
        {
            PropertyObjectType type = propertyObject.Type;
            switch (type.ValueType)
            {
                case PropertyValueTypes.PropValType_Number:
                    if (type.Representation == PropertyRepresentations.PropRep_Int64)
                    {
                        return Convert.ToString(propertyObject.GetValInteger64("", 0), CultureInfo.InvariantCulture);
                    }
                    if (type.Representation == PropertyRepresentations.PropRep_UInteger64)
                    {
                        return Convert.ToString(propertyObject.GetValUnsignedInteger64("", 0), CultureInfo.InvariantCulture);
                    }
                    return propertyObject.GetValNumber("", 0).ToString("R", CultureInfo.InvariantCulture).Replace(".", decimalPoint);
                case PropertyValueTypes.PropValType_Boolean:
                    return propertyObject.GetValBoolean("", 0) ? "True" : "False";
                default:
                    return propertyObject.GetValString("", 0);
            }
        }

        /// <summary>
        /// Returns whether the type is a number, string, boolean or enum, or an array of them: the types a row holds.
        /// </summary>
        private static bool IsSimple(PropertyObjectType type)
        {
            PropertyValueTypes valueType = type.ValueType == PropertyValueTypes.PropValType_Array ? type.ElementType.ValueType : type.ValueType;
            return valueType == PropertyValueTypes.PropValType_Number || valueType == PropertyValueTypes.PropValType_String
                || valueType == PropertyValueTypes.PropValType_Boolean || valueType == PropertyValueTypes.PropValType_Enum;
        }

        /// <summary>
        /// Returns the type name that the Property Loader creates a missing property from ("" for an enum: its type is not known).
        /// </summary>
        private static string GetTypeName(PropertyObjectType type)
        {
            switch (type.ValueType)
            {
                case PropertyValueTypes.PropValType_Array:
                    string elementTypeName = GetTypeName(type.ElementType);
                    return elementTypeName.Length == 0 ? "" : elementTypeName + "[]";
                case PropertyValueTypes.PropValType_Number:
                    return type.Representation == PropertyRepresentations.PropRep_Int64 ? "Number {Signed 64-bit Integer}"
                        : type.Representation == PropertyRepresentations.PropRep_UInteger64 ? "Number {Unsigned 64-bit Integer}" : "Number";
                case PropertyValueTypes.PropValType_String:
                    return "String";
                case PropertyValueTypes.PropValType_Boolean:
                    return "Boolean";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the columns that Export writes with the optional columns of the options.
        /// </summary>
        internal virtual List<string> GetColumns(int optionalColumns)
        {
            List<string> columns = new List<string> { PropertyTable.GroupColumn };
            if ((optionalColumns & SequenceColumnFlag) != 0)
            {
                columns.Add(PropertyTable.SequenceColumn);
            }
            columns.Add(PropertyTable.StepIdColumn);
            if ((optionalColumns & CategoryColumnFlag) != 0)
            {
                columns.Add(PropertyTable.CategoryColumn);
            }
            columns.Add(PropertyTable.LookupColumn);
            if ((optionalColumns & TypeColumnFlag) != 0)
            {
                columns.Add(PropertyTable.TypeColumn);
            }
            columns.Add(PropertyTable.DimensionsColumn);
            columns.Add(PropertyTable.ValueColumn);
            return columns;
        }

        /// <summary>
        /// Returns the rows of cells of the table at the path, the first row naming the columns.
        /// </summary>
        internal virtual List<List<string>> ReadTable(PropertyLoaderContext propertyLoaderContext, string path, PropertyObject pluginSpecificOptions)
        {
            return PropertyTable.ReadCells(File.ReadAllText(path), mDelimiter);
        }

        /// <summary>
        /// Writes the rows of cells as the table at the path.
        /// </summary>
        internal virtual void WriteTable(PropertyLoaderContext propertyLoaderContext, string path, PropertyObject pluginSpecificOptions, List<List<string>> cells)
        {
            PropertyTable.WriteCells(path, mDelimiter, cells);
        }

        internal static string GetDecimalPoint(PropertyObject pluginSpecificOptions)
        {
            string decimalPoint = pluginSpecificOptions != null && pluginSpecificOptions.Exists(DecimalPointOption, 0)
                ? pluginSpecificOptions.GetValString(DecimalPointOption, 0) : ".";
            return decimalPoint == "<StationOptionsDecimalPoint>" ? CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator : decimalPoint;
        }

        internal static int GetNumberOption(PropertyObject pluginSpecificOptions, string name, int defaultValue)
        {
            return pluginSpecificOptions != null && pluginSpecificOptions.Exists(name, 0) ? (int)pluginSpecificOptions.GetValNumber(name, 0) : defaultValue;
        }

        /// <summary>
        /// Returns the full path of a source location. A relative location is looked up as TestStand finds files (the search
        /// directories, then the folder of the sequence file of the context); a file to write that is not found yet goes to the
        /// folder of that sequence file.
        /// </summary>
        internal virtual string ResolvePath(PropertyLoaderContext propertyLoaderContext, string location, bool mustExist)
        {
            if (string.IsNullOrEmpty(location))
            {
                throw new InvalidOperationException("The source has no file location.");
            }
            SequenceFile sequenceFile = propertyLoaderContext.SequenceContext?.SequenceFile;
            string path;
            bool unused;
            if (propertyLoaderContext.Engine.FindFile(location, out path, out unused, FindFilePromptOptions.FFPO_DoNotPromptUserToBrowseIfFileIsMissing,
                                                      FindFileSearchListOptions.FFSLO_DoNotIncludeFileContainingSequence, false, sequenceFile))
            {
                return path;
            }
            path = location;
            if (!Path.IsPathRooted(location) && !string.IsNullOrEmpty(sequenceFile?.Path))
            {
                path = Path.Combine(Path.GetDirectoryName(sequenceFile.Path), location);
            }
            if (mustExist && !File.Exists(path))
            {
                throw new FileNotFoundException(string.Format("The source file '{0}' does not exist.", location), path);
            }
            return path;
        }

        #endregion
    }
}
