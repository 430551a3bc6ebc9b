/*
 * Declares the handler signature that passes a SelectedStepId for import.
 */
namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public delegate void SetImportStepId(object source, SelectedStepId e);
}
