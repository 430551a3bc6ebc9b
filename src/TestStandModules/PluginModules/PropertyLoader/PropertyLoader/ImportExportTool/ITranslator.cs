namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// Translates the texts shown by the Import/Export tool's controls through the TestStand resource strings.
    /// </summary>
    public interface ITranslator
    {
        /// <summary>
        /// Returns the resource string of the text in the translator's own category.
        /// </summary>
        /// <param name="text">The resource string key.</param>
        /// <returns>The translated text.</returns>
        string Translate(string text);

        /// <summary>
        /// Returns the resource string of the text in the given category.
        /// </summary>
        /// <param name="text">The resource string key.</param>
        /// <param name="resourceStringCategory">The section of the resource strings.</param>
        /// <returns>The translated text.</returns>
        string Translate(string text, string resourceStringCategory);

        /// <summary>
        /// The section of the resource strings the translator uses by default.
        /// </summary>
        string ResourceStringCategory { get; }
    }
}
