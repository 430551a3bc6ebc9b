using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.ImportExportTool;

namespace PropertyLoaderExample
{
    /// <summary>
    /// The option editors of the legacy plug-ins (text/Excel files and databases): nothing in the Property Loader creates
    /// them; a host that has a legacy plug-in shows them on that plug-in's options, as here.
    /// </summary>
    internal static class LegacyEditors
    {
        /// <summary>
        /// Opens each legacy editor in a dialog on new options of its plug-in and prints the options as the editor left them.
        /// </summary>
        internal static void Show(SequenceContext context)
        {
            PropertyObject fileOptions = context.Engine.NewPropertyObject(PropertyValueTypes.PropValType_NamedType, false, "NI_PropertyLoaderLegacyFileOptions", 0);
            ShowDialog(new LegacyCSVandExcelImportControl(fileOptions, context), fileOptions);
            PropertyObject databaseOptions = context.Engine.NewPropertyObject(PropertyValueTypes.PropValType_NamedType, false, "NI_PropertyLoaderLegacyDatabaseOptions", 0);
            ShowDialog(new LegacyDatabaseImportControl(databaseOptions, context), databaseOptions);
        }

        private static void ShowDialog(Control editor, PropertyObject options)
        {
            using (var dialog = new Form { Text = editor.GetType().Name, ClientSize = editor.Size })
            {
                var close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                dialog.Controls.Add(editor);
                dialog.Controls.Add(close);
                dialog.CancelButton = close;
                dialog.Height += close.Height;
                dialog.ShowDialog();
            }
            Console.WriteLine(editor.GetType().Name + ":");
            for (int i = 0; i < options.GetNumSubProperties(""); i++)
            {
                PropertyObject option = options.GetNthSubProperty("", i, 0);
                if (option.Type.ValueType != PropertyValueTypes.PropValType_Array)
                {
                    Console.WriteLine("  {0} = {1}", option.Name, option.GetValString("", 0));
                }
                for (int j = 0; option.Type.ValueType == PropertyValueTypes.PropValType_Array && j < option.GetNumElements(); j++)
                {
                    PropertyObject column = option.GetPropertyObjectByOffset(j, 0);
                    Console.WriteLine("  {0}[{1}] = {2}: {3} ({4})", option.Name, j, column.GetValString("ColumnName", 0), column.GetValString("Data", 0), column.GetValString("FormatString", 0));
                }
            }
        }
    }
}
