/*
 * Holds the uppercase names of database products, plus the connection name and configuration
 * section name used for connection settings.
 */
namespace NationalInstruments.TestStand.PropertyLoader.AldeLor
{
    static class DBConstants
    {
        internal const string Access = "ACCESS";
        internal const string Oracle = "ORACLE";
        internal const string SQLServer = "MICROSOFT SQL SERVER";
        internal const string MySQL = "MYSQL";
        internal const string Sybase = "SQL ANYWHERE";
        /// <summary>
        /// No DBMSTypes member corresponds to MSJet.
        /// </summary>
        internal const string MSJet = "MS JET";

        //Connection Configuration Settings
        internal const string CONNECTION_NAME = "DefaullConnection";
        internal const string SECTION_NAME = "PL_PLUGIN";

    }
}
