/*
 * Numbers database kinds 0 to 5; Unknown, at 0, is any unset value's default.
 */
namespace NationalInstruments.TestStand.PropertyLoader.AldeLor
{
    internal enum DBMSTypes
    {
        DBMSTypes_Unknown = 0,
        DBMSTypes_Access = 1,
        DBMSTypes_Oracle = 2,
        DBMSTypes_SQLServer = 3,
        DBMSTypes_MySQL = 4,
        DBMSTypes_Sybase = 5
    }
}
