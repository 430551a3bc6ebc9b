using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// A property the import of a source would set: its lookup, its current value and the value in the source.
    /// </summary>
    public class ImportPreviewRow
    {
        /// <summary>Location of the source.</summary>
        public string Source { get; internal set; }
        /// <summary>Lookup of the property, with its location (StationGlobals., Sequence[name].Locals., ...).</summary>
        public string Lookup { get; internal set; }
        /// <summary>Value the property has now.</summary>
        public string CurrentValue { get; internal set; }
        /// <summary>Value the import would set.</summary>
        public string NewValue { get; internal set; }
    }

    /// <summary>
    /// Shows, for each source, the properties that the import would set, with their current and new values.
    /// </summary>
    public class ImportPreviewDialog : Form
    {
        /// <summary>
        /// Computes the rows of the sources and lays out the dialog.
        /// </summary>
        /// <param name="sources">The enabled sources of the step.</param>
        /// <param name="sequenceContext">The context of the step.</param>
        public ImportPreviewDialog(IList<ImportPreviewSourceInfo> sources, SequenceContext sequenceContext)
        {
            Text = "Import Preview";
            Size = new Size(800, 400);
            StartPosition = FormStartPosition.CenterScreen;
            ListView listView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true };
            listView.Columns.Add("Source", 150);
            listView.Columns.Add("Property", 300);
            listView.Columns.Add("Current Value", 150);
            listView.Columns.Add("New Value", 150);
            foreach (ImportPreviewRow row in GetPreviewRows(sources, sequenceContext))
            {
                listView.Items.Add(new ListViewItem(new[] { row.Source, row.Lookup, row.CurrentValue, row.NewValue }));
            }
            Button closeButton = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Panel buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(4) };
            buttonPanel.Controls.Add(closeButton);
            Controls.Add(listView);
            Controls.Add(buttonPanel);
            AcceptButton = closeButton;
            CancelButton = closeButton;
        }

        /// <summary>
        /// Runs the import of each source into its intermediate structure only (nothing is written to the files or the
        /// station globals) and takes from it the properties it would set, with their current and new values.
        /// </summary>
        /// <param name="sources">The sources to preview.</param>
        /// <param name="sequenceContext">The context of the step.</param>
        /// <returns>A row per property the import would set.</returns>
        public static IList<ImportPreviewRow> GetPreviewRows(IList<ImportPreviewSourceInfo> sources, SequenceContext sequenceContext)
        {
            List<ImportPreviewRow> rows = new List<ImportPreviewRow>();
            using (new DisposableStaticProperties(sequenceContext))
            {
                foreach (ImportPreviewSourceInfo source in sources)
                {
                    CSequenceFileLoader sequenceFileLoader = source.ImportIntoIntermediateStructure();
                    for (int i = 0; i < sequenceFileLoader.PropertyLoaderGroups.Count; i++)
                    {
                        PropertyLoaderGroup group = sequenceFileLoader.PropertyLoaderGroups[i];
                        AddRows(rows, source.SourceLocation, group.StationGlobalLoaders);
                        AddRows(rows, source.SourceLocation, group.FileGlobalLoaders);
                        AddRows(rows, source.SourceLocation, group.SequenceFileAttributeLoaders);
                        for (int j = 0; j < group.SequenceLoaders.Count; j++)
                        {
                            SequenceLoader sequenceLoader = group.SequenceLoaders[j];
                            AddRows(rows, source.SourceLocation, sequenceLoader.LocalLoaders);
                            AddRows(rows, source.SourceLocation, sequenceLoader.ParameterLoaders);
                            for (int k = 0; k < sequenceLoader.StepLoaders.Count; k++)
                            {
                                AddRows(rows, source.SourceLocation, sequenceLoader.StepLoaders[k].LoaderObjects);
                            }
                            AddRows(rows, source.SourceLocation, sequenceLoader.AttributeLoaders);
                        }
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Adds a row for each loader object of a simple type, and for each array of a simple type loaded whole (an array
        /// loaded element by element has a loader object per element), as the Import step's result logger takes them.
        /// </summary>
        private static void AddRows(List<ImportPreviewRow> rows, string source, LoaderObjects loaderObjects)
        {
            for (int i = 0; i < loaderObjects.Count; i++)
            {
                CLoaderObject loaderObject = loaderObjects[i] as CLoaderObject;
                PropertyObject propertyObject = loaderObject.PropertyObject;
                if (propertyObject != null && IsBasicType(propertyObject.Type.ValueType))
                {
                    rows.Add(new ImportPreviewRow { Source = source, Lookup = loaderObject.CompleteLookupWithLocation,
                        CurrentValue = loaderObject.OldValue, NewValue = loaderObject.NewValue });
                }
                else if (propertyObject != null && propertyObject.Type.ValueType == PropertyValueTypes.PropValType_Array
                    && IsBasicType(propertyObject.Type.ElementType.ValueType) && !HasElementLoaders(loaderObject))
                {
                    rows.Add(new ImportPreviewRow { Source = source, Lookup = loaderObject.CompleteLookupWithLocation,
                        CurrentValue = ArrayText(loaderObject.OriginalPropertyObject), NewValue = ArrayText(propertyObject) });
                }
                AddRows(rows, source, loaderObject.LoaderObjects);
            }
        }

        private static bool HasElementLoaders(CLoaderObject loaderObject)
        {
            for (int i = 0; i < loaderObject.LoaderObjects.Count; i++)
            {
                if (loaderObject.LoaderObjects[i].LookupString.StartsWith("["))
                {
                    return true;
                }
            }
            return false;
        }

        private static string ArrayText(PropertyObject array)
        {
            if (array == null)
            {
                return "";
            }
            string[] values = new string[array.GetNumElements()];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = array.GetValStringByOffset(i, 0);
            }
            return "[" + string.Join(", ", values) + "]";
        }

        private static bool IsBasicType(PropertyValueTypes valueType)
        {
            return valueType == PropertyValueTypes.PropValType_Number || valueType == PropertyValueTypes.PropValType_String
                || valueType == PropertyValueTypes.PropValType_Boolean;
        }
    }
}
