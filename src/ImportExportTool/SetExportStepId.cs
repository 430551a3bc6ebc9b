/*
 * Declares the handler signature that passes a SelectedStepId for export.
 */
namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public delegate void SetExportStepId(object source, SelectedStepId e);
}
