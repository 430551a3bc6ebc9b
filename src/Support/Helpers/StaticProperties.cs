using System;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Holds the TestStand engine and sequence context of the entry point that is running, for the code that is not given them
    /// (plug-in discovery, plug-in wrappers, read-only collections). Set through <see cref="DisposableStaticProperties"/>.
    /// </summary>
    public static class StaticProperties
    {
        /// <summary>
        /// The TestStand engine of the running entry point.
        /// </summary>
        public static Engine TestStandEngine { get; internal set; }

        /// <summary>
        /// The sequence context of the running entry point.
        /// </summary>
        public static SequenceContext TestStandSequenceContext { get; internal set; }
    }

    /// <summary>
    /// Sets <see cref="StaticProperties"/> from a sequence context for the duration of an entry point and restores the previous
    /// values when disposed.
    /// </summary>
    public sealed class DisposableStaticProperties : IDisposable
    {
        private Engine mPreviousEngine;
        private SequenceContext mPreviousSequenceContext;

        /// <summary>
        /// Sets <see cref="StaticProperties"/> from the given sequence context.
        /// </summary>
        /// <param name="sequenceContext">The sequence context of the entry point.</param>
        public DisposableStaticProperties(SequenceContext sequenceContext)
        {
            mPreviousEngine = StaticProperties.TestStandEngine;
            mPreviousSequenceContext = StaticProperties.TestStandSequenceContext;
            StaticProperties.TestStandSequenceContext = sequenceContext;
            StaticProperties.TestStandEngine = sequenceContext.Engine;
        }

        /// <summary>
        /// Restores the values <see cref="StaticProperties"/> had before this object was created.
        /// </summary>
        public void Dispose()
        {
            StaticProperties.TestStandEngine = mPreviousEngine;
            StaticProperties.TestStandSequenceContext = mPreviousSequenceContext;
        }
    }
}
