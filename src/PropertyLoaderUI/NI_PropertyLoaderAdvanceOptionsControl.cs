using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Helpers of the advanced options of a Property Loader source: the special values of its target sequence.
    /// </summary>
    internal static class NI_PropertyLoaderAdvanceOptionsControl
    {
        #region Internal Methods

        /// <summary>
        /// True when the sequence option, an expression or its text, names all sequences ("&lt;All Sequences&gt;" or
        /// "&lt;AllSequences&gt;", quoted or not).
        /// </summary>
        /// <param name="sequence">The value of the sequence option.</param>
        /// <returns>True for all sequences.</returns>
        internal static bool IsAllSequences(string sequence)
        {
            string text = StringUtility.StripEscapedString(sequence);
            return MiscUtil.StringEqualsIgnoreCase(text, "<All Sequences>") || MiscUtil.StringEqualsIgnoreCase(text, "<AllSequences>");
        }

        /// <summary>
        /// True when the sequence option, an expression or its text, names the current sequence ("&lt;Current Sequence&gt;"
        /// or "&lt;CurrentSequence&gt;", quoted or not).
        /// </summary>
        /// <param name="sequence">The value of the sequence option.</param>
        /// <returns>True for the current sequence.</returns>
        internal static bool IsCurrentSequence(string sequence)
        {
            string text = StringUtility.StripEscapedString(sequence);
            return MiscUtil.StringEqualsIgnoreCase(text, "<Current Sequence>") || MiscUtil.StringEqualsIgnoreCase(text, "<CurrentSequence>");
        }

        #endregion
    }
}
