/*
 * Identifies the key and value columns, Key as 0 and Value as 1.
 */
namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    internal enum ColumnIDs
    {
        Key,
        Value
    }
}
