// Stand-in for the file reading and writing of NI's CSV and TXT Property Loader plug-ins: the delimited table of the
// stand-in's own format (described at the top of DelimitedTextPlugin.cs), with its cells, value lists and array bounds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NationalInstruments.TestStand.PropertyLoader.CsvTxtPlugins
{
    /// <summary>
    /// One property of a table: where it goes, its type and its value. A flattened array (one row per element) is one entry.
    /// </summary>
    internal class PropertyEntry
    {
        internal string GroupId = "";
        internal string SequenceName = "";
        internal string StepId = "";
        internal Category Category = Category.Unknown;
        internal string LookupOrAlias = "";
        internal string TypeName = "";
        internal string LowerBounds = "";
        internal string UpperBounds = "";
        /// <summary>The value cell: a scalar or a bracketed list.</summary>
        internal string Value = "";
        /// <summary>The elements of a flattened array: the index ("[1]") and the value cell of each, or null.</summary>
        internal List<KeyValuePair<string, string>> Elements;

        /// <summary>
        /// Returns a new entry at the same location (group, sequence, step, category) with the given lookup or alias.
        /// </summary>
        internal PropertyEntry At(string lookupOrAlias)
        {
            return new PropertyEntry { GroupId = GroupId, SequenceName = SequenceName, StepId = StepId, Category = Category, LookupOrAlias = lookupOrAlias };
        }

        /// <summary>The lookup with its category in front (Locals.X), as the table writes it without a Category column.</summary>
        internal string LookupWithCategory
        {
            get { return LookupOrAlias.StartsWith("<", StringComparison.Ordinal) ? LookupOrAlias : Category + "." + LookupOrAlias; }
        }

        /// <summary>The property and its location, for messages.</summary>
        internal string Description
        {
            get
            {
                return LookupWithCategory + (SequenceName.Length > 0 ? " of sequence '" + SequenceName + "'" : "")
                    + (StepId.Length > 0 ? " of step '" + StepId + "'" : "") + (GroupId.Length > 0 ? " in group '" + GroupId + "'" : "");
            }
        }
    }

    /// <summary>
    /// Reads and writes the delimited table of property entries.
    /// </summary>
    internal static class PropertyTable
    {
        internal const string GroupColumn = "Group";
        internal const string SequenceColumn = "Sequence";
        internal const string StepIdColumn = "StepId";
        internal const string CategoryColumn = "Category";
        internal const string LookupColumn = "Lookup";
        internal const string TypeColumn = "Type";
        internal const string DimensionsColumn = "Dimensions";
        internal const string ValueColumn = "Value";

        private static readonly Regex mElementLookup = new Regex(@"^(.*?[^\]])((\[-?\d+\])+)$");
        private static readonly Regex mDimension = new Regex(@"\[(-?\d+)\.\.(-?\d+)\]");

        #region Reading

        /// <summary>
        /// Reads the property entries of a table file. The rows of a flattened array are gathered into one entry.
        /// </summary>
        /// <param name="path">The file (for messages).</param>
        /// <param name="cells">The rows of cells of the file, the first naming the columns.</param>
        /// <returns>The entries in the order of the file.</returns>
        internal static List<PropertyEntry> ReadEntries(string path, List<List<string>> cells)
        {
            List<PropertyEntry> entries = new List<PropertyEntry>();
            Dictionary<string, PropertyEntry> arrays = new Dictionary<string, PropertyEntry>(StringComparer.OrdinalIgnoreCase);
            List<string> columns;
            foreach (Func<string, string> cell in ReadRows(path, cells, new[] { LookupColumn, ValueColumn }, out columns))
            {
                PropertyEntry entry = new PropertyEntry
                {
                    GroupId = cell(GroupColumn), SequenceName = cell(SequenceColumn), StepId = cell(StepIdColumn),
                    LookupOrAlias = cell(LookupColumn), TypeName = cell(TypeColumn), Value = cell(ValueColumn)
                };
                if (columns.Contains(CategoryColumn, StringComparer.OrdinalIgnoreCase))
                {
                    entry.Category = ParseCategory(cell(CategoryColumn), path);
                }
                else if (!entry.LookupOrAlias.StartsWith("<", StringComparison.Ordinal))
                {
                    int dot = entry.LookupOrAlias.IndexOf('.');
                    entry.Category = ParseCategory(dot < 0 ? entry.LookupOrAlias : entry.LookupOrAlias.Substring(0, dot), path);
                    entry.LookupOrAlias = entry.LookupOrAlias.Substring(dot + 1);
                }
                MatchCollection dimensions = mDimension.Matches(cell(DimensionsColumn));
                if (dimensions.Count > 0)
                {
                    entry.LowerBounds = string.Concat(dimensions.Cast<Match>().Select(m => "[" + m.Groups[1].Value + "]"));
                    entry.UpperBounds = string.Concat(dimensions.Cast<Match>().Select(m => "[" + m.Groups[2].Value + "]"));
                }

                // A row of one element of a flattened array (Lookup "Values[2]") joins the entry of its array.
                Match element = mElementLookup.Match(entry.LookupOrAlias);
                if (element.Success)
                {
                    entry.LookupOrAlias = element.Groups[1].Value;
                    string key = string.Join("|", entry.GroupId, entry.SequenceName, entry.StepId, entry.Category, entry.LookupOrAlias);
                    PropertyEntry arrayEntry;
                    if (!arrays.TryGetValue(key, out arrayEntry))
                    {
                        arrayEntry = entry;
                        arrayEntry.Elements = new List<KeyValuePair<string, string>>();
                        arrays.Add(key, arrayEntry);
                        entries.Add(arrayEntry);
                    }
                    arrayEntry.Elements.Add(new KeyValuePair<string, string>(element.Groups[2].Value, entry.Value));
                }
                else
                {
                    entries.Add(entry);
                }
            }
            return entries;
        }

        /// <summary>
        /// Reads the rows of a table file after its header row. Each row is given as a function from a column name
        /// to the cell text ("" if the file has no such column).
        /// </summary>
        /// <param name="path">The file (for messages).</param>
        /// <param name="rows">The rows of cells of the file, the first naming the columns.</param>
        /// <param name="requiredColumns">The columns the header must name.</param>
        /// <param name="columns">The column names of the header.</param>
        /// <returns>The rows, empty lines left out.</returns>
        internal static List<Func<string, string>> ReadRows(string path, List<List<string>> rows, string[] requiredColumns, out List<string> columns)
        {
            rows.RemoveAll(row => row.Count == 1 && row[0].Trim().Length == 0);
            List<string> header = rows.Count > 0 ? rows[0].Select(name => name.Trim()).ToList() : new List<string>();
            foreach (string required in requiredColumns)
            {
                if (!header.Contains(required, StringComparer.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException(string.Format("The source '{0}' is not a property table: its first row must name the columns, among them '{1}'.", path, required));
                }
            }
            columns = header;
            return rows.Skip(1).Select(row => (Func<string, string>)(name =>
            {
                int index = header.FindIndex(column => string.Equals(column, name, StringComparison.OrdinalIgnoreCase));
                return index >= 0 && index < row.Count ? row[index] : "";
            })).ToList();
        }

        /// <summary>
        /// Splits the text of a delimited file into rows of cells. A cell in double quotes may hold the delimiter,
        /// line breaks and doubled double quotes.
        /// </summary>
        internal static List<List<string>> ReadCells(string text, char delimiter)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        cell.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == delimiter)
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(cell.ToString());
                    cell.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    cell.Append(c);
                }
            }
            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Returns the elements of a bracketed list "[1.5; 2; 3]" or "["a"; "b"]". Strings in double quotes use
        /// backslash escapes (\" and \\).
        /// </summary>
        internal static List<string> SplitList(string text, string lookup)
        {
            text = text.Trim();
            if (!text.StartsWith("[", StringComparison.Ordinal) || !text.EndsWith("]", StringComparison.Ordinal))
            {
                throw new InvalidDataException(string.Format("The value of '{0}' is an array and must be a list in brackets, e.g. [1; 2; 3], not '{1}'.", lookup, text));
            }
            List<string> elements = new List<string>();
            int end = text.Length - 1;
            int i = 1;
            while (text.Substring(i, end - i).Trim().Length > 0)
            {
                StringBuilder element = new StringBuilder();
                while (char.IsWhiteSpace(text[i]))
                {
                    i++;
                }
                if (text[i] == '"')
                {
                    for (i++; i < end && text[i] != '"'; i++)
                    {
                        if (text[i] == '\\')
                        {
                            i++;
                        }
                        element.Append(text[i]);
                    }
                    elements.Add(element.ToString());
                    i = text.IndexOf(';', i) < 0 ? end : text.IndexOf(';', i) + 1;
                }
                else
                {
                    for (; i < end && text[i] != ';'; i++)
                    {
                        element.Append(text[i]);
                    }
                    elements.Add(element.ToString().Trim());
                    i = Math.Min(i + 1, end);
                }
            }
            return elements;
        }

        private static Category ParseCategory(string text, string path)
        {
            Category category;
            if (text.Trim().Length == 0)
            {
                return Category.Unknown;
            }
            if (!Enum.TryParse(text.Trim(), true, out category))
            {
                throw new InvalidDataException(string.Format("'{0}' in the source '{1}' is not a category of properties ({2}).", text, path,
                    string.Join(", ", Enum.GetNames(typeof(Category)))));
            }
            return category;
        }

        #endregion

        #region Writing

        /// <summary>
        /// Returns the rows of cells of a table: the header row of the column names, then the rows.
        /// </summary>
        /// <param name="columns">The column names.</param>
        /// <param name="rows">The rows: the cell of each column by column name.</param>
        internal static List<List<string>> ToCells(IList<string> columns, IEnumerable<IDictionary<string, string>> rows)
        {
            List<List<string>> cells = new List<List<string>> { columns.ToList() };
            cells.AddRange(rows.Select(row => columns.Select(name => row.ContainsKey(name) ? row[name] : "").ToList()));
            return cells;
        }

        /// <summary>
        /// Writes rows of cells as a delimited table file.
        /// </summary>
        /// <param name="path">The file.</param>
        /// <param name="delimiter">The cell delimiter.</param>
        /// <param name="cells">The rows of cells.</param>
        internal static void WriteCells(string path, char delimiter, List<List<string>> cells)
        {
            StringBuilder text = new StringBuilder();
            foreach (List<string> row in cells)
            {
                text.AppendLine(string.Join(delimiter.ToString(), row.Select(cell => Quote(cell, delimiter))));
            }
            File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// Returns a bracketed list of the given element texts; strings are put in double quotes.
        /// </summary>
        internal static string JoinList(IEnumerable<string> elements, bool areStrings)
        {
            return "[" + string.Join("; ", elements.Select(element => areStrings ? "\"" + element.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"" : element)) + "]";
        }

        /// <summary>
        /// Returns the Dimensions cell of an array: "[0..2]" for the bounds "[0]" and "[2]", "[0..1][0..3]" for two dimensions.
        /// </summary>
        internal static string FormatDimensions(string lowerBounds, string upperBounds)
        {
            string[] lower = Regex.Matches(lowerBounds, @"-?\d+").Cast<Match>().Select(m => m.Value).ToArray();
            string[] upper = Regex.Matches(upperBounds, @"-?\d+").Cast<Match>().Select(m => m.Value).ToArray();
            return string.Concat(lower.Zip(upper, (low, up) => "[" + low + ".." + up + "]"));
        }

        private static string Quote(string cell, char delimiter)
        {
            if (cell.IndexOfAny(new[] { delimiter, '"', '\r', '\n' }) < 0)
            {
                return cell;
            }
            return "\"" + cell.Replace("\"", "\"\"") + "\"";
        }

        #endregion
    }
}
