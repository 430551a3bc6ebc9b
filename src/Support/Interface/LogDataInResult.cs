/*
 * Internal enum choosing how much data is logged in a result.
 */
namespace NationalInstruments.TestStand.PropertyLoader
{
    enum LogDataInResult
    {
        All,
        SourceInformationOnly,
        None
    }
}
