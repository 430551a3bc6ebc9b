using System;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Handler of the property selector's SequenceChanged event.
    /// </summary>
    public delegate void SequenceChangedEventHandler(object source, SequenceChangedEventArgs e);

    /// <summary>
    /// Arguments of the SequenceChanged event: the sequence chosen in the import property selector.
    /// </summary>
    public class SequenceChangedEventArgs : EventArgs
    {
        private readonly string mSequence;

        /// <summary>
        /// Creates the arguments.
        /// </summary>
        /// <param name="sequence">The sequence chosen (an expression, as the source's Sequence option holds it).</param>
        public SequenceChangedEventArgs(string sequence)
        {
            mSequence = sequence;
        }

        /// <summary>
        /// The sequence chosen.
        /// </summary>
        public string GetSequence()
        {
            return mSequence;
        }
    }
}
