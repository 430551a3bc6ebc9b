namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// Translates the texts shown by the Import/Export tool's controls through the TestStand resource strings. The tool
    /// hands its translator to the property selector tabs, which show no text of their own to translate.
    /// </summary>
    public interface ITranslator
    {
    }
}
