/*
 * Tells a group table from a property table, valued 0 and 1.
 */
namespace NationalInstruments.TestStand.PropertyLoader.AldeLor
{
    internal enum TableType
    {
        Group_Table, Property_Table
    }
}
