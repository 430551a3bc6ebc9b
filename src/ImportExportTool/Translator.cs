/*
 * Looks up resource strings through MiscUtil.RString using the TestStand engine given at
 * construction.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// Implementation of the <see cref="ITranslator"/> interface.
    /// </summary>
    internal class Translator : ITranslator
    {
        private string mResourceStringCategory;
        private Engine mEngine;

        public Translator(Engine engine)
        {
            mResourceStringCategory = string.Empty;
            mEngine = engine;
        }

        public string Translate(string text)
        {
            // Uses the stored category, which the constructor sets to empty and nothing here
            // changes.
            return MiscUtil.RString(mEngine, text, mResourceStringCategory);
        }

        public string Translate(string text, string resourceStringCategory)
        {
            // Uses the category given by the caller instead of the stored one.
            return MiscUtil.RString(mEngine, resourceStringCategory, text);
        }

        public string ResourceStringCategory
        {
            get { return mResourceStringCategory; }
        }

    }
}
