/*
 * Declares the event signature raised when an error provider value changes.
 */
namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public delegate void ErrorProviderValueChanged(object source, ErrorProviderValueChangedEventArgs eventArgs);
}
